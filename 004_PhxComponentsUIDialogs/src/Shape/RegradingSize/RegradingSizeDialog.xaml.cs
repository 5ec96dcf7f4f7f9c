/*
 * Code-behind for the regrading dialog. Init binds a new RegradingDialogViewModel for the given
 * collection and size, then restores the stored window placement. After that it fits the window to
 * the screen and moves it into view. Closing the window writes the placement back to inter-process
 * data.
 */
using System;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.Dialogs.Shape.RegradingSize
{
	public partial class RegradingSizeDialog : DialogBase, IRegradingSizeDialog
	{
		public RegradingSizeDialog()
		{
			this.InitializeComponent();
		}

		public void Init(IShapeCollectionViewModel shapeCollectionViewModel, IShapeSizeDataViewModel item)
		{
			// Init has to be called before the window is used, because the DataContext is only
			// created here.
			var model = new RegradingDialogViewModel(shapeCollectionViewModel, item);
			this.DataContext = model;
			this.InitViewModel();
			// The stored placement is applied first so that SizeToScreen and MoveIntoView then act
			// on it.
			this.LoadDialogSize();
			this.SizeToScreen();
			WindowPositionHelper.MoveIntoView(this);
		}

		private void SaveDialogSize()
		{
			DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRegradingSizeDialogPosition(this.GetPositionSizeAndWindowsState());
		}

		protected override void OnClosed(EventArgs e)
		{
			// The placement is saved before the base close handling runs.
			this.SaveDialogSize();
			base.OnClosed(e);
		}

		private void LoadDialogSize()
		{
			var pos = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetRegradingSizeDialogPosition();
			try
			{
				this.SetPositionSizeAndWindowsState(pos);
			}
			catch (Exception)
			{
				// An invalid stored position keeps the default placement.
			}
		}
	}
}
