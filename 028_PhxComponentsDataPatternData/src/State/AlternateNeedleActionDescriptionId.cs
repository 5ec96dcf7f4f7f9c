/*
 * Names describe a pair of alternating needles by joining two needle actions in order, such as
 * StitchNot and NotStitch. All values are implicit and run from StitchNot at 0 to Missing at 65,
 * so each value depends on its position.
 */
namespace Phx.Components.Data.PatternData.State;

public enum AlternateNeedleActionDescriptionId
{
    StitchNot,
    NotStitch,
    /// <summary>
    /// Not on its own is value 2; it names a single action, not a pair.
    /// </summary>
    Not,
    StitchStitch,
    TuckNot,
    NotTuck,
    TuckTuck,
    CastOffNot,
    NotCastOff,
    CastoffCastoff,
    TuckStitch,
    StitchTuck,
    NotDeliver,
    DeliverNot,
    DeliverAdditionalCrossNot,
    NotDeliverAdditionalCross,
    ReceiveAdditionalCrossNot,
    NotReceiveAdditionalCross,
    FloatFloat,

    /// <summary>
    /// DontCareNot is 19; inserting a member above it shifts it and every value after it.
    /// </summary>
    DontCareNot,

    /// <summary>
    /// Action-then-Not forms with transfers run from 20 to 31. Their stitch and tuck pairings run
    /// from 32 to 35, and the mirrored Not-then-action forms run from 36 to 46.
    /// </summary>
    StitchWithTransferToThisSideNot,
    TuckWithTransferToThisSideNot,
    FloatWithTransferRearNot,

    DeliverAutoNot,
    DeliverAutoAdditionalCrossNot,
    ReceiveAutoAdditionalCrossNot,

    OptionalCollectingTransferNot,

    DeliverFloatNot,
    DeliverFloatWithTransferToThisSideNot,

    CastOffFloatNot,
    SplitStitchWithTransferToThisSideNot,
    StitchWithTransferToOtherSideNot,
    StitchWithTransferToThisSideStitch,
    TuckWithTransferToThisSideStitch,
    StitchWithTransferToOtherSideStitch,
    StitchWithTransferToOtherSideTuck,
    NotStitchWithTransferToThisSide,
    NotTuckWithTransferToThisSide,
    NotFloatWithTransferFront,
    NotDeliverAuto,
    NotDeliverAutoAdditionalCross,
    NotReceiveAutoAdditionalCross,
    NotDeliverFloat,
    NotDeliverFloatWithTransferToThisSide,
    NotCastOffFloat,
    NotSplitStitchWithTransferToThisSide,
    NotStitchWithTransferToOtherSide,

    // split stitch
    SplitStitchNot,
    NotSplitStitch,

    LoopSinkingLoopSinking,
    CastOffLoopSinking,
    LoopSinkingCastOff,
    LoopSinkingNot,
    NotLoopSinking,

    StitchWithTransferToThisSideTuck,
    FloatWithTransferFrontTuck,
    TuckStitchWithTransferToThisSide,
    TuckTuckWithTransferToThisSide,
    TuckWithTransferToThisSideTuck,
    TuckFloatWithTransferRear,
    SplitStitchFloatWithTransferRear,

    OutsideFormNot,
    NotDeliverTechnic,
    DeliverTechnicNot,

    /// <summary>
    /// Invalid is 64 and Missing is 65; descriptions added above them change both values.
    /// </summary>
    Invalid,
    Missing
}
