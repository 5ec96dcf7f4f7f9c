/*
 * Groups one cam modification under a SystemModificationItemViewModel and owns one
 * CamModificationStateViewModel per needle bed, front and rear. State changes flow upward: each
 * bed's state view model calls OnCamModificationStateChanged, which stamps this item's cam
 * modification onto the info and passes it to the parent. GetCamModificationState maps a needle
 * bed to the matching child.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using NeedleBed = Phx.Components.Data.PatternData.State.IControlDataEnums.NeedleBed;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamModificationControl;
public class CamModificationItemViewModel : BindingBase
{
    public CamModificationItemViewModel(SystemModificationItemViewModel parentViewModel, CamModificationDefaultItemViewModel camModificationDefaultItemViewModel, CamModification camModification)
    {
        ParentViewModel = parentViewModel;
        CamModificationDefaultItemViewModel = camModificationDefaultItemViewModel;
        CamModification = camModification;

        // Both children get a back reference to this item, which is how their changes reach
        // OnCamModificationStateChanged.
        FrontState = new CamModificationStateViewModel(this, camModification, NeedleBed.Front);
        RearState = new CamModificationStateViewModel(this, camModification, NeedleBed.Rear);
    }

    #region Properties
    public CamModificationDefaultItemViewModel CamModificationDefaultItemViewModel { get; }
    public SystemModificationItemViewModel ParentViewModel { get; }
    public CamModification CamModification { get; }

    #endregion

    #region Methods

    /// <summary>
    /// Mutates the caller's info object in place before forwarding it, so the sender's
    /// CamModification value is overwritten with this item's.
    /// </summary>
    internal void OnCamModificationStateChanged(CamModificationInfo camModificationInfo)
    {
        camModificationInfo.CamModification = CamModification;
        ParentViewModel.OnCamModificationStateChanged(camModificationInfo);
    }

    #endregion

    #region State
    public CamModificationStateViewModel FrontState { get; }

    public CamModificationStateViewModel RearState { get; }

    public CamModificationStateViewModel GetCamModificationState(NeedleBed needleBed)
    {
        // Only Front and Rear have a child; any other needle bed value throws
        // ArgumentOutOfRangeException.
        return needleBed switch
        {
            NeedleBed.Front => FrontState,
            NeedleBed.Rear => RearState,
            _ => throw new ArgumentOutOfRangeException(nameof(needleBed), needleBed, null)
        };
    }

    #endregion
}
