/*
 * View model for a drawing-tool info popup, holding its display text and a close command that
 * calls DrawingToolInfoPopupController.Close.
 */
using System.Windows.Input;

using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.RasterViews.Common.Resources.PopupWindows.DrawingToolInfo
{
	public class DrawingToolInfoViewModel : ViewModelBase
	{
		private ICommand closeCommand;
		private string displayValue;

		#region ICommands

		/// <summary>
		/// Created on first read and cached; its can-execute predicate always returns true.
		/// </summary>
		public ICommand CloseCommand => this.closeCommand ?? (this.closeCommand = new ActionCommand(this.CloseCommand_Executed, o => true, true));

		#endregion

		#region Properties

		public string DisplayValue
		{
			get { return this.displayValue; }

			set
			{
				// Notification is raised only when the value actually changes.
				if (DisplayValue != value)
				{
					this.displayValue = value;
					OnAutoPropertyChanged();
				}
			}
		}

		#endregion

		#region Event Methods

		private void CloseCommand_Executed()
		{
			DrawingToolInfoPopupController.Close();
		}

		#endregion
	}
}
