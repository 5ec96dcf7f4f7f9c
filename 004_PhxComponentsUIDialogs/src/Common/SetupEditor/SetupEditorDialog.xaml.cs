using System;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SetupEditor;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.SetupEditor
{
    /// <summary>
    /// The setup editor's duplicate window (declared nowhere; written from its caller, the setup
    /// editor's "open duplicate" command, which sets its title and shows it non-modal): a second
    /// setup editor over the same project, with the duplicate's own table filter, opened on the
    /// caller's main tab and sub-tab. A table edit in progress is committed when it closes, as the
    /// main window does for the setup editor tool window.
    /// </summary>
    public partial class SetupEditorDialog : DialogBase, ISetupEditorDialog
    {
        private SetupEditorDialogViewModel viewModel;

        public SetupEditorDialog()
        {
            InitializeComponent();
        }

        public void Init(IPatternProjectDataViewModel patternProjectDataViewModel, int activeMainTab, int activeSubTab)
        {
            var setupEditorViewModel = new SetupEditorViewModel(patternProjectDataViewModel, true)
            {
                ActiveMainTab = (SetupEditorTab)activeMainTab
            };
            setupEditorViewModel.SetSubTab(activeSubTab);
            viewModel = new SetupEditorDialogViewModel(setupEditorViewModel);
            DataContext = viewModel;
            InitViewModel();
        }

        public override void Cleanup()
        {
            viewModel?.Cleanup();
            viewModel = null;
            base.Cleanup();
        }
    }

    public class SetupEditorDialogViewModel : DialogViewModelBase
    {
        public SetupEditorDialogViewModel(SetupEditorViewModel setupEditorViewModel)
        {
            SetupEditorViewModel = setupEditorViewModel;
        }

        public SetupEditorViewModel SetupEditorViewModel { get; }

        public override void OnClosing(EventArgs eventArgs)
        {
            SetupEditorViewModel.CommitTableEditBeforeClose();
            base.OnClosing(eventArgs);
        }

        public override void Cleanup()
        {
            SetupEditorViewModel.Cleanup();
            base.Cleanup();
        }
    }
}
