/*
 * Holds translation keys as string constants. Being const, each value is copied into the code that
 * uses it at compile time, so changing a value means rebuilding those callers and renaming the
 * matching translated text. Renaming only the identifier changes no key. The keys fall into groups
 * by prefix: ControlDataEnumDescription, SymbolView_MenuItem, the ViewModelFactory repository item
 * display texts and the stroke context pair.
 */
namespace Phx.Components.ViewModelFactory.Base;

/// <summary>
/// The translation keys that the control data items look texts up with; each constant is its own key.
/// </summary>
public static class LanguageStrings
{
    /// <summary>
    /// The two rearrange-row descriptions, one for EnclosingRow and one for InlayRow.
    /// </summary>
    public const string ControlDataEnumDescription_CdLockRearrangeRowEnclosingRow = "ControlDataEnumDescription_CdLockRearrangeRowEnclosingRow";

    public const string ControlDataEnumDescription_CdLockRearrangeRowInlayRow = "ControlDataEnumDescription_CdLockRearrangeRowInlayRow";

    /// <summary>
    /// The border fixation menu items come as a set of four: LeftLocked, Locked, RightLocked and
    /// Unlocked. A new fixation state needs its own key here and a matching translated text under
    /// the same string.
    /// </summary>
    public const string SymbolView_MenuItem_CdLockBorderFixationLeftLocked = "SymbolView_MenuItem_CdLockBorderFixationLeftLocked";

    public const string SymbolView_MenuItem_CdLockBorderFixationLocked = "SymbolView_MenuItem_CdLockBorderFixationLocked";

    public const string SymbolView_MenuItem_CdLockBorderFixationRightLocked = "SymbolView_MenuItem_CdLockBorderFixationRightLocked";

    public const string SymbolView_MenuItem_CdLockBorderFixationUnlocked = "SymbolView_MenuItem_CdLockBorderFixationUnlocked";

    /// <summary>
    /// Menu item keys for single control data settings, each standing alone rather than in a set.
    /// </summary>
    public const string SymbolView_MenuItem_CdLockRearrangeRowDontSort = "SymbolView_MenuItem_CdLockRearrangeRowDontSort";

    public const string SymbolView_MenuItem_CdMachineSlow = "SymbolView_MenuItem_CdMachineSlow";

    public const string SymbolView_MenuItem_CdMachineStopInSec = "SymbolView_MenuItem_CdMachineStopInSec";

    /// <summary>
    /// Display text keys for the KwLayer repository items: L0 alone, L0 and L1 together as L0L1,
    /// and L1 alone.
    /// </summary>
    public const string ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL0 = "ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL0";

    public const string ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL0L1 = "ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL0L1";

    public const string ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL1 = "ViewModelFactory_ControlDataKwLayer_RepositoryItemDisplayTextL1";

    /// <summary>
    /// Stroke context keys as an end and start pair.
    /// </summary>
    public const string StrokeEndControlDataStrokeContext = "StrokeEndControlDataStrokeContext";

    public const string StrokeStartControlDataStrokeContext = "StrokeStartControlDataStrokeContext";

    /// <summary>
    /// A single menu item key, outside the ViewModelFactory display text groups that follow.
    /// </summary>
    public const string SymbolView_MenuItem_CdSeparateKnitAndTransfer = "SymbolView_MenuItem_CdSeparateKnitAndTransfer";

    /// <summary>
    /// ControlDataComb display texts come per side. Devoree1System and Nkf each have Front, Rear
    /// and FrontAndRear, while FlexPly has only FrontAndRear.
    /// </summary>
    public const string ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextDevoree1SystemFront = "ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextDevoree1SystemFront";

    public const string ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextDevoree1SystemFrontAndRear = "ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextDevoree1SystemFrontAndRear";

    public const string ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextDevoree1SystemRear = "ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextDevoree1SystemRear";

    public const string ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextFlexPlyFrontAndRear = "ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextFlexPlyFrontAndRear";

    public const string ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextNkfFront = "ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextNkfFront";

    public const string ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextNkfFrontAndRear = "ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextNkfFrontAndRear";

    public const string ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextNkfRear = "ViewModelFactory_ControlDataComb_RepositoryItemDisplayTextNkfRear";

    /// <summary>
    /// ControlDataSystemFunction display texts: two thread keys, BindingThread and MotifThread,
    /// then HoldDeep and SplitStitch, each as a Front, Rear and FrontAndRear set.
    /// </summary>
    public const string ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextBindingThread = "ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextBindingThread";

    public const string ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextHoldFrontAndRearDeep = "ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextHoldFrontAndRearDeep";

    public const string ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextHoldFrontDeep = "ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextHoldFrontDeep";

    public const string ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextHoldRearDeep = "ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextHoldRearDeep";

    public const string ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextMotifThread = "ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextMotifThread";

    public const string ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextSplitStitchFront = "ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextSplitStitchFront";

    public const string ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextSplitStitchFrontAndRear = "ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextSplitStitchFrontAndRear";

    public const string ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextSplitStitchRear = "ViewModelFactory_ControlDataSystemFunction_RepositoryItemDisplayTextSplitStitchRear";
}
