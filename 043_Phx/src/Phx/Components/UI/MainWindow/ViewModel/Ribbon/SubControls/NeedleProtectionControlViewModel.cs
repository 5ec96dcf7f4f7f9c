/*
 * Exposes three ribbon commands that protect the current selection or remove protection from the
 * pattern or the selection. Each command reaches the drawing view through
 * ParentViewModel.ParentViewModel.CurrentActiveDocumentWindow. Its can-execute asks the drawing
 * view's matching Can method. Its execute asks again before acting, so a call that arrives after
 * the state changed does nothing.
 */
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.SubControls
{
	public class NeedleProtectionControlViewModel : BindingBase
	{
		public NeedleProtectionControlViewModel(RibbonViewModelBase parentViewModel)
		{
			ParentViewModel = parentViewModel;
			// Labels, tooltips and icons come from the shared initializer instead of being set
			// inline as in other ribbon controls.
			ProtectSelectionCommand = new ActionRibbonCommand(Execute, CanExecute, true);
			ActionRibbonCommandInitializer.InitProtectSelectionCommand(ProtectSelectionCommand);
			ProtectRemovePatternCommand =new ActionRibbonCommand(OnProtectRemovePatternExecute, OnProtectRemovePatternCanExecute, true);
			ActionRibbonCommandInitializer.InitProtectRemovePatternCommand(ProtectRemovePatternCommand);
			ProtectRemoveSelectionCommand =new ActionRibbonCommand(OnProtectRemoveSelectionExecute, OnProtectRemoveSelectionCanExecute, true);
            ActionRibbonCommandInitializer.InitProtectRemoveSelectionCommand(ProtectRemoveSelectionCommand);
		}

		public RibbonViewModelBase ParentViewModel
		{
			get;
		}
		public ActionRibbonCommand ProtectRemovePatternCommand
		{
			get; 
		}
		public ActionRibbonCommand ProtectRemoveSelectionCommand
		{
			get; 
		}
		public ActionRibbonCommand ProtectSelectionCommand
		{
			get; 
		}
		public void ChangeLanguage()
		{
			OnPropertyChanged(() => Translation);
		}

		private bool OnProtectRemovePatternCanExecute(object obj)
		{
			// Returns false when the active document is not a drawing window or has no drawing
			// view model; comparing the nullable result with true turns null into false.
			if (ParentViewModel.ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase drawingView)
			{
				return drawingView.DrawingViewViewModelBase?.CanRemoveProtectionAtPattern() == true;
			}
			return false;
		}
		private void OnProtectRemovePatternExecute()
		{
			if (ParentViewModel.ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase drawingView)
			{
				if (drawingView.DrawingViewViewModelBase?.CanRemoveProtectionAtPattern() == true)
				{
					drawingView.DrawingViewViewModelBase.RemoveProtectionAtPattern();
				}
			}
		}

		/// <summary>
		/// Follows the same rule as the pattern variant, but for protection on the current
		/// selection.
		/// </summary>
		private bool OnProtectRemoveSelectionCanExecute(object obj)
		{
			if (ParentViewModel.ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase drawingView)
			{
				return drawingView.DrawingViewViewModelBase?.CanRemoveProtectionAtSelection() == true;
			}
			return false;
		}
		private void OnProtectRemoveSelectionExecute()
		{
			if (ParentViewModel.ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase drawingView)
			{
				if (drawingView.DrawingViewViewModelBase?.CanRemoveProtectionAtSelection() == true)
				{
					drawingView.DrawingViewViewModelBase.RemoveProtectionAtSelection();
				}
			}
		}

		/// <summary>
		/// The generic CanExecute and Execute pair backs ProtectSelectionCommand, the command that
		/// adds protection.
		/// </summary>
		private bool CanExecute(object obj)
		{
			if (ParentViewModel.ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase drawingView)
			{
				return drawingView.DrawingViewViewModelBase?.CanProtectSelection() == true;
			}
			return false;
		}

		private void Execute()
		{
			if (ParentViewModel.ParentViewModel.CurrentActiveDocumentWindow is DocumentWindowDrawingViewViewModelBase drawingView)
			{
				if (drawingView.DrawingViewViewModelBase?.CanProtectSelection() == true)
				{
					drawingView.DrawingViewViewModelBase?.ProtectSelection();
				}
			}
		}
	}
}
