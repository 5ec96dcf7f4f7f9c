/*
 * One toggle for a cam modification on a given needle bed and carriage direction. Its two flags
 * push changes up to the owning CamModificationStateViewModel: a change to IsActive sends a new
 * CamModificationInfo, and a change to IsValidOnMachine asks the parent to recompute validity.
 * Repeated sets of the same value raise nothing.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using NeedleBed = Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl;
public class CamModificationStateItemViewModel : BindingBase
{
    private bool isActive;
    private bool isValidOnMachine;

    public CamModificationStateItemViewModel(CamModificationStateViewModel parentViewModel, CamModification camModification, NeedleBed needleBed, CarriageDirection carriageDirection)
    {
        ParentViewModel = parentViewModel;
        CamModification = camModification;
        NeedleBed = needleBed;
        CarriageDirection = carriageDirection;
    }

    public CamModificationStateViewModel ParentViewModel { get; }

    public NeedleBed NeedleBed { get; }

    public CamModification CamModification { get; }

    public CarriageDirection CarriageDirection { get; }

    public bool IsActive
    {
        get => isActive;
        set
        {
            if (isActive != value)
            {
                isActive = value;
                OnAutoPropertyChanged(nameof(IsActive));
                
                // The info carries only the carriage direction and the new flag; further context,
                // such as the cam modification, is filled in by owners higher up before it reaches
                // the system level.
                ParentViewModel.OnCamModificationStateChanged(new CamModificationInfo { CarriageDirection = CarriageDirection, IsActive = IsActive});
            }
        }
    }
    public bool IsValidOnMachine
    {
        get => isValidOnMachine;
        set
        {
            if (isValidOnMachine != value)
            {
                isValidOnMachine = value;
                OnAutoPropertyChanged(nameof(IsValidOnMachine));
                // No value is passed; the parent is left to reread its items' flags itself.
                ParentViewModel.UpdateIsValidOnMachine();
            }
        }
    }
}
