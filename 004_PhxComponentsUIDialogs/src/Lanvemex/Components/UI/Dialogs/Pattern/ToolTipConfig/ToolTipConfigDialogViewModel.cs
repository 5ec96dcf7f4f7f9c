using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Pattern.ToolTipConfig
{
    /// <summary>
    /// View model of the tool tip configuration dialog: edits the symbol view's tool tip
    /// configurations (dot, comma, minus) of the general options, one of them active. OK stores
    /// them in the inter-process data; Cancel reloads them from there, so the edits are dropped.
    /// </summary>
    [HelpTopic(HelpTopicId.Dialog_ToolTipConfig)]
    public class ToolTipConfigDialogViewModel : DialogViewModelBase
    {
        public ToolTipConfigDialogViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            ToolTipOptionViewModel = ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel.SymbolViewToolTipOptionViewModel;
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// The tool tip options whose configurations the dialog edits.
        /// </summary>
        public ISymbolViewToolTipOptionViewModel ToolTipOptionViewModel { get; }

        /// <summary>
        /// The configuration of the active tool tip type.
        /// </summary>
        public IToolTipConfigurationViewModel CurrentConfiguration => ToolTipOptionViewModel.CurrentConfiguration;

        public bool IsDotToolTipActive
        {
            get => ToolTipOptionViewModel.CurrentConfigurationType == ToolTipConfigurationType.Dot;
            set => SetActive(ToolTipConfigurationType.Dot, value);
        }

        public bool IsCommaToolTipActive
        {
            get => ToolTipOptionViewModel.CurrentConfigurationType == ToolTipConfigurationType.Comma;
            set => SetActive(ToolTipConfigurationType.Comma, value);
        }

        public bool IsMinusToolTipActive
        {
            get => ToolTipOptionViewModel.CurrentConfigurationType == ToolTipConfigurationType.Minus;
            set => SetActive(ToolTipConfigurationType.Minus, value);
        }

        protected override bool OnOk()
        {
            ToolTipOptionViewModel.SaveToInterProcessData();
            return true;
        }

        protected override void OnCancel()
        {
            ToolTipOptionViewModel.LoadFromInterProcessData();
            base.OnCancel();
        }

        /// <summary>
        /// Makes the type the active one (the flags are exclusive: clearing a flag changes
        /// nothing).
        /// </summary>
        private void SetActive(ToolTipConfigurationType type, bool isActive)
        {
            if (!isActive || ToolTipOptionViewModel.CurrentConfigurationType == type)
            {
                return;
            }
            ToolTipOptionViewModel.CurrentConfigurationType = type;
            OnPropertyChanged(nameof(IsDotToolTipActive));
            OnPropertyChanged(nameof(IsCommaToolTipActive));
            OnPropertyChanged(nameof(IsMinusToolTipActive));
            OnPropertyChanged(nameof(CurrentConfiguration));
        }
    }
}
