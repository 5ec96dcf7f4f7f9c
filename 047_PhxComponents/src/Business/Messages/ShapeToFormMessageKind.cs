/*
 * Lists the shape-to-form message kinds as ActionMessage.RAZ_BaseId plus an offset from 0 to 73.
 * The offsets are not contiguous: 2, 4, 5, 8, 9, 21, 22, 24, 32, 33, 37 and 45 have no member. The
 * range from RAZ_BaseId to RAZ_BaseId + 73 therefore cannot be walked as if each value named a
 * kind.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum ShapeToFormMessageKind
{
    RAZ_KeMissing = ActionMessage.RAZ_BaseId + 0,

    RAZ_NaMissing = ActionMessage.RAZ_BaseId + 1,

    RAZ_NoBaseElement = ActionMessage.RAZ_BaseId + 3,

    RAZ_MarkYPositionOutOfRange = ActionMessage.RAZ_BaseId + 6,

    RAZ_MarkXPositionOutOfRange = ActionMessage.RAZ_BaseId + 7,

    RAZ_InvalidNarrowPosition = ActionMessage.RAZ_BaseId + 10,

    RAZ_KnittingElementorNeedleActionMissing = ActionMessage.RAZ_BaseId + 11,

    RAZ_BindOffMustBeKnittingElement = ActionMessage.RAZ_BaseId + 12,

    /// <summary>
    /// Offsets 13 to 19 are the wrong-type checks for mark, bind-off, fade-out, narrowing,
    /// multi-narrowing, start and widening. The multi-widening one sits apart at offset 73.
    /// </summary>
    RAZ_MarkWrongTypeOfKnittingElement = ActionMessage.RAZ_BaseId + 13,

    RAZ_BindOffWrongTypeOfKnittingElement = ActionMessage.RAZ_BaseId + 14,

    RAZ_FadeOutWrongTypeOfKnittingElement = ActionMessage.RAZ_BaseId + 15,

    RAZ_NarrowingWrongTypeOfKnittingElement = ActionMessage.RAZ_BaseId + 16,

    RAZ_MultiNarrowingWrongTypeOfKnittingElement = ActionMessage.RAZ_BaseId + 17,

    RAZ_StartWrongTypeOfKnittingElement = ActionMessage.RAZ_BaseId + 18,

    RAZ_WideningWrongTypeOfKnittingElement = ActionMessage.RAZ_BaseId + 19,

    RAZ_KnittingElementorNeedleActionMissingRange = ActionMessage.RAZ_BaseId + 20,

    RAZ_MultiNarrowingDistanceError = ActionMessage.RAZ_BaseId + 23,

    /// <summary>
    /// Region checks are spread out: narrowing at 25, multi-narrowing at 26, widening at 27,
    /// multi-widening at 51, and the bind-off missing region at 62.
    /// </summary>
    RAZ_NarrowingWrongRegionOfKnittingElement = ActionMessage.RAZ_BaseId + 25,

    RAZ_MultiNarrowingWrongRegionOfKnittingElement = ActionMessage.RAZ_BaseId + 26,

    RAZ_WideningWrongRegionOfKnittingElement = ActionMessage.RAZ_BaseId + 27,

    RAZ_NarrowingKnittingElementNotFound = ActionMessage.RAZ_BaseId + 28,

    RAZ_MultiWideningDistanceError = ActionMessage.RAZ_BaseId + 29,

    RAZ_ReferencedForeignLine = ActionMessage.RAZ_BaseId + 30,

    RAZ_FadeOutWrongKnittingElement = ActionMessage.RAZ_BaseId + 31,

    RAZ_WrongBorderElement = ActionMessage.RAZ_BaseId + 34,

    RAZ_InvalidBorderElementSize = ActionMessage.RAZ_BaseId + 35,

    RAZ_InvalidBorderElementVerified = ActionMessage.RAZ_BaseId + 36,

    RAZ_MarkPositionOutsideForm = ActionMessage.RAZ_BaseId + 38,

    /// <summary>
    /// Offsets 39 to 42 share their names' endings with the RST_MultiStep count and position kinds,
    /// but they count from RAZ_BaseId, not RST_BaseId.
    /// </summary>
    RAZ_MultiStepNarrowingCountError = ActionMessage.RAZ_BaseId + 39,

    RAZ_MultiStepNarrowingPosError = ActionMessage.RAZ_BaseId + 40,

    RAZ_MultiStepWideningCountError = ActionMessage.RAZ_BaseId + 41,

    RAZ_MultiStepWideningPosError = ActionMessage.RAZ_BaseId + 42,

    /// <summary>
    /// Offsets 43 and 44 pair the width and height limit kinds.
    /// </summary>
    RAZ_MaxFormWidthExceed = ActionMessage.RAZ_BaseId + 43,

    RAZ_MaxFormHeightExceed = ActionMessage.RAZ_BaseId + 44,

    RAZ_InvalidKnittingElementRange = ActionMessage.RAZ_BaseId + 46,

    RAZ_InvalidKnittingElementFillElement = ActionMessage.RAZ_BaseId + 47,

    RAZ_KnittingElementNotFoundFillElement = ActionMessage.RAZ_BaseId + 48,

    RAZ_InvalidKnittingElementGore = ActionMessage.RAZ_BaseId + 49,

    RAZ_InvalidWideningPosition = ActionMessage.RAZ_BaseId + 50,

    RAZ_MultiWideningWrongRegionOfKnittingElement = ActionMessage.RAZ_BaseId + 51,

    RAZ_WideningKnittingElementNotFound = ActionMessage.RAZ_BaseId + 52,

    RAZ_FadeOutKnittingElementNotFound = ActionMessage.RAZ_BaseId + 53,

    RAZ_PatternElementNotFoundFillElement = ActionMessage.RAZ_BaseId + 54,

    RAZ_PatternElementNotFoundRange = ActionMessage.RAZ_BaseId + 55,

    RAZ_TargetPatternElementWithoutRowsOrColumns = ActionMessage.RAZ_BaseId + 56,

    RAZ_MarkInvalidKnittingElement = ActionMessage.RAZ_BaseId + 57,

    RAZ_NarrowPositionCorrected = ActionMessage.RAZ_BaseId + 58,

    RAZ_WrongLinkingSpecification = ActionMessage.RAZ_BaseId + 59,

    RAZ_BindOffAtGoreWithoutKe = ActionMessage.RAZ_BaseId + 60,

    RAZ_PeMissing = ActionMessage.RAZ_BaseId + 61,

    RAZ_BindOffMissingRegionOfKnittingElement = ActionMessage.RAZ_BaseId + 62,

    RAZ_BaseSteppingInvalid = ActionMessage.RAZ_BaseId + 63,

    RAZ_FadeOutWithConnectionKe = ActionMessage.RAZ_BaseId + 64,

    /// <summary>
    /// Fabric type checks sit at 65 and 66 for border and filling, and at 71 and 72 for narrowing
    /// and widening.
    /// </summary>
    RAZ_InvalidFabricTypeAtBorder = ActionMessage.RAZ_BaseId + 65,

    RAZ_InvalidFabricTypeFilling = ActionMessage.RAZ_BaseId + 66,

    /// <summary>
    /// Offsets 67 to 70 are the multi-step tile and table data kinds.
    /// </summary>
    RAZ_MultiStepNarrowingTileMissing = ActionMessage.RAZ_BaseId + 67,

    RAZ_MultiStepWideningTileMissing = ActionMessage.RAZ_BaseId + 68,

    RAZ_MultiStepNarrowingNoMatchOfTableToBorderStep = ActionMessage.RAZ_BaseId + 69,

    RAZ_MultiStepNarrowingJagDataInconsistent = ActionMessage.RAZ_BaseId + 70,

    RAZ_InvalidFabricTypeAtNarrowing = ActionMessage.RAZ_BaseId + 71,

    RAZ_InvalidFabricTypeAtWidening = ActionMessage.RAZ_BaseId + 72,

    /// <summary>
    /// Offset 73 is the highest value here; the first offset past the end is 74.
    /// </summary>
    RAZ_MultiWideningWrongTypeOfKnittingElement = ActionMessage.RAZ_BaseId + 73
}
