namespace Phx.Components.ViewModelFactory.Base;

/// <summary>
/// The translation keys that the control data items look texts up with; each constant is its own key.
/// </summary>
public static class LanguageStrings
{
    public const string ControlDataEnumDescription_CdLockRearrangeRowEnclosingRow = "ControlDataEnumDescription_CdLockRearrangeRowEnclosingRow";

    public const string ControlDataEnumDescription_CdLockRearrangeRowInlayRow = "ControlDataEnumDescription_CdLockRearrangeRowInlayRow";

    public const string SymbolView_MenuItem_CdLockBorderFixationLeftLocked = "SymbolView_MenuItem_CdLockBorderFixationLeftLocked";

    public const string SymbolView_MenuItem_CdLockBorderFixationLocked = "SymbolView_MenuItem_CdLockBorderFixationLocked";

    public const string SymbolView_MenuItem_CdLockBorderFixationRightLocked = "SymbolView_MenuItem_CdLockBorderFixationRightLocked";

    public const string SymbolView_MenuItem_CdLockBorderFixationUnlocked = "SymbolView_MenuItem_CdLockBorderFixationUnlocked";

    public const string SymbolView_MenuItem_CdLockRearrangeRowDontSort = "SymbolView_MenuItem_CdLockRearrangeRowDontSort";

    public const string SymbolView_MenuItem_CdMachineSlow = "SymbolView_MenuItem_CdMachineSlow";

    public const string SymbolView_MenuItem_CdMachineStopInSec = "SymbolView_MenuItem_CdMachineStopInSec";

    public const string ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL0 = "ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL0";

    public const string ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL0L1 = "ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL0L1";

    public const string ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL1 = "ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL1";
}
