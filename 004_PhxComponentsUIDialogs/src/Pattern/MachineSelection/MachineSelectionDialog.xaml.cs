using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Pattern.MachineSelection
{
    /// <summary>
    /// Chooses the machine of a pattern or template (declared nowhere; written from its callers:
    /// the template editor, the machine change, new pattern and shape to pattern dialogs, the simx
    /// import). It works on the machine data handed to Init, which the callers take back on OK.
    /// </summary>
    public partial class MachineSelectionDialog : DialogBase, IMachineSelectionDialog
    {
        private MachineSelectionDialogViewModel viewModel;

        public MachineSelectionDialog()
        {
            InitializeComponent();
        }

        public void Init(IPatternProjectDataViewModel patternProjectDataViewModel, IMachineData? machineData, bool useExistingMachineData = false)
        {
            viewModel = new MachineSelectionDialogViewModel(patternProjectDataViewModel, machineData, useExistingMachineData);
            DataContext = viewModel;
            InitViewModel();
        }

        public IMachineData? MachineData => viewModel?.MachineData;

        /// <summary>
        /// The dialog offers no choice about the float and lock settings: the project keeps its own.
        /// </summary>
        public bool IsReloadFloatAndLockConfigData => false;

        /// <summary>
        /// The dialog deletes no machine.
        /// </summary>
        public bool MachineInIpcDataWasDeleted => false;
    }
}
