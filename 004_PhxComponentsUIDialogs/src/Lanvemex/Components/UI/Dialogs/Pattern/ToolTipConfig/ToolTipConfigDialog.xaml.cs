/*
 * Shows a dialog whose window placement is kept in shared inter-process data between openings.
 * Init restores and adjusts that placement, then creates the view model from the project data and
 * initializes it. SetActiveToolTipConfig works only after Init, because it reads the view model
 * from the DataContext that Init assigns. On close, the placement is written back, and if the
 * dialog was cancelled the view model's cancel command runs.
 */
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Pattern.ToolTipConfig
{
    /// <summary>
    /// Interaction logic for ToolTipConfigDialog.xaml
    /// </summary>
    public partial class ToolTipConfigDialog:DialogBase , IToolTipConfigDialog
    {
        public ToolTipConfigDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only ever sets one flag to true and never clears the others; a value other than Dot,
        /// Comma or Minus changes nothing.
        /// </summary>
        public void SetActiveToolTipConfig(ToolTipConfigurationType type)
        {
            var viewModel = DataContext as ToolTipConfigDialogViewModel;
            // Before Init assigns the DataContext the cast yields null, so the call is silently
            // ignored.
            if (viewModel == null) return;

            switch (type)
            {
                case ToolTipConfigurationType.Dot:
                    viewModel.IsDotToolTipActive = true;
                    break;
                case ToolTipConfigurationType.Comma:
                    viewModel.IsCommaToolTipActive = true;
                    break;
                case ToolTipConfigurationType.Minus:
                    viewModel.IsMinusToolTipActive = true;
                    break;
            }
        }
        public void Init(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // The stored placement is applied first, so the screen-fitting and move-into-view
            // steps that follow work on the restored values rather than being overwritten by them.
            LoadDialogSize();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
            DataContext = new ToolTipConfigDialogViewModel(patternProjectDataViewModel);
            // Runs after the DataContext is replaced, so it acts on the new view model.
            InitViewModel();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Placement is saved on every close, whether the dialog was confirmed or cancelled.
            SaveDialogSize();
            if (ExitState == UI.BasicControls.Enums.DialogExitState.Canceled)
            {
                ViewModel.CancelCommand.Execute();
            }
            base.OnClosed(e);
        }

        #region DialogSize
        /// <summary>
        /// Reads the same inter-process slot that SaveDialogSize writes, so the placement saved at
        /// one close is the one restored by the next Init.
        /// </summary>
        private void LoadDialogSize()
        {
            var dialogData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            var position = dialogData.GetToolTipConfigDialogPosition();
            this.SetPositionSizeAndWindowsState(position);
        }
        private void SaveDialogSize()
        {
            var dialogData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            var position = this.GetPositionSizeAndWindowsState();
            dialogData.SetToolTipConfigDialogPosition(position);
        }
        #endregion
    }
}
