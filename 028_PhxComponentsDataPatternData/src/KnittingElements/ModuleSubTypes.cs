/*
 * Numbers the module subtypes with implicit values between a few explicit anchors. Each unpinned
 * value depends on its place after the last anchor. Inserting or removing a member shifts
 * everything below it until the next anchor.
 */
using System.Diagnostics.CodeAnalysis;


namespace Phx.Components.Data.PatternData.KnittingElements;

[M1PlusImport]
public enum ModuleSubTypes
{
    Undefined,
    IntarsiaKnitIn,
    IntarsiaKnitInBinding,
    // nicht verwenden, wegen Names


    [Obsolete("Nicht mehr verwenden")]
    IntarsiaNodeStart = 3,
    /// <summary>
    /// IntarsiaKnitOut and IntarsiaKnitOutBinding follow the obsolete anchor 3 as 4 and 5. Removing
    /// the obsolete members would renumber the implicit values after them.
    /// </summary>
    IntarsiaKnitOut,
    IntarsiaKnitOutBinding,


    [Obsolete("Nicht mehr verwenden")]
    IntarsiaNodeEnd = 6,
    /// <summary>
    /// IntarsiaBinding is 7, and values count up implicitly from here to MultiGauge at 34.
    /// </summary>
    IntarsiaBinding,
    IntarsiaFeedIn,
    BorderFixation,
    ProtectionRowsWithComb,
    ProtectionRowsWithoutComb,
    YGHome,
    MultiGaugeTransferCoarseToFineSplit,
    MultiGaugeTransferCoarseToFineStitch,
    MultiGaugeTransferFineToCoarse,
    IntarsiaNode,
    NetPickupIntarsiaJacquard,
    NetPickupBlockJacquard,
    NetEndBlockJacquard,
    NetEndIntarsiaJacquard,
    FancyStitchJacquard,
    CombYarn1Piece,
    CombYarn2Piece,
    FloatAndLock1Piece,
    FloatAndLock2Piece,
    KnitInEmptyRoom2Piece,

    JacquardEmpty,
    JacquardNetFull,
    JacquardNet1x1,
    JacquardNet1x2,
    JacquardNet1x3,
    JacquardNet1x4,
    JacquardStripeTwill,
    MultiGauge,

    /// <summary>
    /// Pinned to 36, so 35 is left unassigned; the members after it run from 37 to 42.
    /// </summary>
    KnittingTransitionBeltTakeDown = 36,
    KnittingTransitionBeltTakeDown2Piece,

    BorderFixationWeft,
    BorderFixationWeftShorten,
    Fixed,

    JacquardIntarsiaNetEnd,
    JacquardFadeoutBorder,

    /// <summary>
    /// Pinned to 50, leaving 43 to 49 unassigned; the widening and KW start members run from 50 to
    /// 59.
    /// </summary>
    WideningKwStandard = 50,
    WideningKwStandardOpenEdge,
    WideningKwSplit,
    WideningKwPlug,
    WideningKwNoCorrection,

    KwStartAllTubularsTogether,
    KwStartLongTubularWithProtectionThread,
    KwStartLongTubularWithoutProtectionThread,
    KwStartShortTubularWithProtectionThread,
    KwStartShortTubularWithoutProtectionThread,
}
