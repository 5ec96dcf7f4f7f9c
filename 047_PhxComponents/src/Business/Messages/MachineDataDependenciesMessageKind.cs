using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Notes reported after machine data changes. Texts with {0} take one argument: a YC, a work
/// position, a TD group or a technic color.
/// </summary>
public enum MachineDataDependenciesMessageKind
{
    /// <summary>
    /// 'Machine data: Comb and Clamp data changed.'
    /// </summary>
    MDD_CombAndClampDataChanged = ActionMessage.MDD_BaseId + 0,

    /// <summary>
    /// 'Machine data: Sintral functions reloaded.'
    /// </summary>
    MDD_SintralFunctionsReloaded = ActionMessage.MDD_BaseId + 1,

    /// <summary>
    /// 'Machine data: YC type for YC {0} changed.'
    /// </summary>
    MDD_YarnCarrierTypeChanged = ActionMessage.MDD_BaseId + 2,

    /// <summary>
    /// 'Machine data: Technic color on work position {0} moved.'
    /// </summary>
    MDD_TechnicColorMoved = ActionMessage.MDD_BaseId + 3,

    /// <summary>
    /// 'Machine data: TD type changed for TD group {0}.'
    /// </summary>
    MDD_TakeDownTypeChanged = ActionMessage.MDD_BaseId + 4,

    /// <summary>
    /// 'Machine data: YC type for technic color {0} set to LongFilament because of plating.'
    /// </summary>
    MDD_PlatingYarnCarrierTypeChangedForPlatingColor = ActionMessage.MDD_BaseId + 5,

    /// <summary>
    /// 'Machine data: CMS was connected to a machine with BMS or an emulated BMS -> old settings will be changed.'
    /// </summary>
    MDD_McChangeFromCMStoBMSInfo = ActionMessage.MDD_BaseId + 6,

    /// <summary>
    /// 'Machine data: MST was active during the machine change and will be deactivated.'
    /// </summary>
    MDD_McChangeWhileMstIsActiveTOMcWithoutComb = ActionMessage.MDD_BaseId + 7
}
