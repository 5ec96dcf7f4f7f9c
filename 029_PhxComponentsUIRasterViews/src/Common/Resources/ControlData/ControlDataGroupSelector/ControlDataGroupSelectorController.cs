/*
 * Shows a control data group selector view in a popup window and remembers the popup's position
 * and size between openings. The view is built once per controller, bound to the header management
 * view model, and reused for every popup. Show creates the window only when none is open, so
 * repeated calls do nothing while it exists. The stored layout is read from inter-process data
 * before the window appears and written back when its close command runs. Cleanup releases the
 * view's data context and closes any open popup.
 */
using System.Windows;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.RasterViews.Common.Behaviors;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Header;

namespace Phx.Components.UI.RasterViews.Common.Resources.ControlData.ControlDataGroupSelector
{
	class ControlDataGroupSelectorController
	{
		#region Constructors

		public ControlDataGroupSelectorController(CdHeaderManagementViewModel managementManagementViewModel)
		{
			view = new ControlDataGroupSelectorView
				   {
					   DataContext = managementManagementViewModel
				   };
		}

		#endregion

		#region Properties

		public bool IsPopupOpened => PopUpWindow != null;

		#endregion

		#region Public Methods

		public void Cleanup()
		{
			view.Cleanup();
			PopUpWindow?.Close();
			// Clearing the field makes IsPopupOpened report false and lets a later Show create a
			// new window.
			PopUpWindow = null;
		}

		internal void Show(Point startupPosition)
		{
			if (PopUpWindow == null)
			{
				PopUpWindow = new PopUpWindow
							  {
								  Top = startupPosition.Y,
								  Left = startupPosition.X,
								  Owner = Application.Current.MainWindow,
								  Content = view,
								  CloseCommand = new ActionCommand(OnClosePopUpCommandExecute)
							  };
				// Runs before Show so the restored position and size apply before the window first
				// appears.
				LoadLastLayout();
				PopUpWindow.Show();

				var resizeBehavior = new ControlDataSelectorResizeBehavior();
				Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(PopUpWindow).Add(resizeBehavior);
			}
		}

		#endregion

		#region Private Methods

		void LoadLastLayout()
		{
			var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
			var layout = interProcessData.GetControlDataSelectorPopupPositionAndSize();

			if (!string.IsNullOrEmpty(layout))
			{
				PopUpWindow.SetPositionSizeAndWindowsState(layout);
				// After the stored layout is applied, the height is sized to the content instead
				// of taken from the stored values.
				PopUpWindow.SizeToContent = SizeToContent.Height;
			}
		}

		void OnClosePopUpCommandExecute()
		{
			SaveLayout();
			// Detaching the reused view from this window lets a later Show host it in a new
			// window.
			PopUpWindow.Content = null;
			PopUpWindow.CloseCommand = null;
			PopUpWindow?.Close();
			PopUpWindow = null;
		}

		void SaveLayout()
		{
			var layout = PopUpWindow.GetPositionSizeAndWindowsState();

			// An empty layout is not written, so a layout saved earlier stays in place.
			if (!string.IsNullOrEmpty(layout))
			{
				var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
				interProcessData.SetControlDataSelectorPopupPositionAndSize(layout);
			}
		}

		#endregion

		#region Fields

		readonly ControlDataGroupSelectorView view;
		PopUpWindow PopUpWindow { get; set; }

		#endregion
	}
}
