
/*
 * Byte codes for needle actions, grouped by value range. Foreground markers sit at 0x01, 0x02 and
 * 0x04, base actions start at 0x20, transfers run from 0x40 to 0x47, view actions from 0x50 to
 * 0x5D, and knitting actions start at 0x80.
 */
namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Enthät die möglichen stitchTecActEntryType für Nadelaktionen
/// </summary>
[M1PlusImport]
[EnumNativeExport]
public enum NeedleActionId : byte
{
    Undefined = 0x00,

    // Foreground
    Not = 0x01,
    DontCare = 0x02,
    OutsideForm= 0x04,

    // Stitch Base actions
    LoopSinking = 0x20,
    CastOff,
    CastOffWithoutStitchDissolving,

    // Transfer actions
    Deliver = 0x40,
    DeliverAdditionalCross,
    ReceiveAdditionalCross,
    DeliverAuto,
    DeliverAutoAdditionalCross,
    ReceiveAutoAdditionalCross,
    OptionalCollectingTransfer,
    DeliverTechnic,

    // View actions
    ViewDeliverLeft = 0x50,
    ViewDeliverRight,
    ViewReceiveLeft,
    ViewReceiveRight,
    ViewDeliverLeftAuto,
    ViewDeliverRightAuto,
    ViewReceiveLeftAuto,
    ViewReceiveRightAuto,
    ViewDeliverLeftAdditional,
    ViewDeliverRightAdditional,
    ViewReceiveLeftAdditional,
    ViewReceiveRightAdditional,
    ViewDeliverLeftFloat,
    ViewDeliverRightFloat,

    /// <summary>
    /// Stitch starts the knitting group at the high bit, 0x80. The members after it count up to
    /// DeliverFloatWithTransferToThisSide at 0x8C (140).
    /// </summary>
    Stitch = 0x80,
    Tuck,
    SplitStitch,
    Float,
    StitchWithTransferToThisSide,
    TuckWithTransferToThisSide,
    FloatWithTransferFront,
    FloatWithTransferRear,
    DeliverFloat,
    CastOffFloat,
    SplitStitchWithTransferToThisSide,
    StitchWithTransferToOtherSide,
    DeliverFloatWithTransferToThisSide,

    /// <summary>
    /// 141 is one past the highest member value (140), so it covers every action value as an index.
    /// </summary>
    NeedleActionIdEnumSize = 141
}
