using System.Linq;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Pattern.MachineConfiguration;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Pattern.MachineSelection
{
    /// <summary>
    /// The machines of the machine list (048's machine selection rows), the given machine chosen at
    /// first (its machine ID and type name, else its machine ID). OK with another machine chosen
    /// reads that machine into the machine data (as the template editor reads a template's machine:
    /// by its ID, then its type name).
    /// </summary>
    [HelpTopicAttribute(HelpTopicId.Dialog_MachineSelection)]
    public class MachineSelectionDialogViewModel : DialogViewModelBase
    {
        private DataGridMachineViewModel selectedMachine;

        public MachineSelectionDialogViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, IMachineData machineData, bool useExistingMachineData)
        {
            MachineData = machineData;
            MachineSelectionViewModel = new MachineSelectionViewModel(patternProjectDataViewModel, machineData, useExistingMachineData);
            var baseData = machineData.Attrib.BaseData;
            selectedMachine = MachineSelectionViewModel.PossibleMachines.FirstOrDefault(x => x.DalranixMachineID == baseData.DalranixMcId && x.TypeName == baseData.TypeName)
                              ?? MachineSelectionViewModel.PossibleMachines.FirstOrDefault(x => x.DalranixMachineID == baseData.DalranixMcId);
        }

        public IMachineData MachineData { get; }

        public MachineSelectionViewModel MachineSelectionViewModel { get; }

        public DataGridMachineViewModel SelectedMachine
        {
            get => selectedMachine;
            set
            {
                if (SelectedMachine != value)
                {
                    selectedMachine = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public override void Cleanup()
        {
            MachineSelectionViewModel.Cleanup();
            base.Cleanup();
        }

        protected override bool OnOkCommandCanExecute(object obj) => SelectedMachine != null;

        protected override bool OnOk()
        {
            var baseData = MachineData.Attrib.BaseData;
            if (SelectedMachine.DalranixMachineID != baseData.DalranixMcId || SelectedMachine.TypeName != baseData.TypeName)
            {
                MachineData.Read(SelectedMachine.DalranixMachineID);
                if (SelectedMachine.TypeName != string.Empty)
                {
                    MachineData.Attrib.BaseData.TypeName = SelectedMachine.TypeName;
                }
            }

            return true;
        }
    }
}
