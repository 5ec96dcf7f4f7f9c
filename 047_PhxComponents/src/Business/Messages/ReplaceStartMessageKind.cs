/*
 * Lists the replace-start message kinds as ActionMessage.RST_BaseId plus offsets 1 to 27, each
 * offset used once.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;
/// <summary>
/// Values are RST_BaseId plus an offset. Offsets start at 1.
/// </summary>
public enum ReplaceStartMessageKind
{
    RST_KeVariantError1x1 = ActionMessage.RST_BaseId + 1,

    RST_KeVariantErrorAllNeedles = ActionMessage.RST_BaseId + 2,

    RST_MultiStepNarrowCountError = ActionMessage.RST_BaseId + 3,

    RST_MultiStepNarrowPosError = ActionMessage.RST_BaseId + 4,

    RST_MultiStepWidenCountError = ActionMessage.RST_BaseId + 5,

    RST_MultiStepWidenPosError = ActionMessage.RST_BaseId + 6,

    RST_MultiStepNarrowOverlapError = ActionMessage.RST_BaseId + 7,

    RST_MultiStepWidenOverlapError = ActionMessage.RST_BaseId + 8,

    RST_MultiStepOverlapLeftRightError = ActionMessage.RST_BaseId + 9,

    RST_KeNotCheckedOrInvalid = ActionMessage.RST_BaseId + 10,

    /// <summary>
    /// Declaration order is not value order here. RST_KePickingUpNotCheckedOrInvalid is + 12 and
    /// the next member is + 13, while RST_KeInversDoublingWrongKnittingTechnology below them is +
    /// 11. Enum.GetValues sorts by value, so it lists + 11 before + 12.
    /// </summary>
    RST_KePickingUpNotCheckedOrInvalid = ActionMessage.RST_BaseId + 12,

    RST_KeDoublingWrongKnittingTechnology = ActionMessage.RST_BaseId + 13,

    RST_KeInversDoublingWrongKnittingTechnology = ActionMessage.RST_BaseId + 11,

    RST_DoublingNotCheckedOrInvalid = ActionMessage.RST_BaseId + 14,

    RST_InversDoublingNotCheckedOrInvalid = ActionMessage.RST_BaseId + 15,

    RST_KeWithRepeatSegmentsHasNotEnoughShapeParts = ActionMessage.RST_BaseId + 16,

    RST_DoublingSteppingCalculationFailed = ActionMessage.RST_BaseId + 17,

    RST_CannotMoveAllMultiStepNarrowingFormModules = ActionMessage.RST_BaseId + 18,

    RST_CannotMoveAllMultiStepWideningFormModules = ActionMessage.RST_BaseId + 19,

    /// <summary>
    /// Offsets 20 and 21 share their names' endings with BIS_MoreAreasAsSupported and
    /// BIS_MixedAreasNotSupported, but they count from RST_BaseId, so the two enums hold different
    /// values.
    /// </summary>
    RST_MoreAreasAsSupported = ActionMessage.RST_BaseId + 20,

    RST_MixedAreasNotSupported = ActionMessage.RST_BaseId + 21,

    RST_StartWithWrongFabricType = ActionMessage.RST_BaseId + 22,

    RST_KwStartModulDoesNotMatchToPattern = ActionMessage.RST_BaseId + 23,

    RST_KwStartNoCompatibleEndSegment = ActionMessage.RST_BaseId + 24,

    RST_KwStartNoCompatibleFillSegment = ActionMessage.RST_BaseId + 25,

    RST_KwStartCannotInsertSegmentOutsidePattern = ActionMessage.RST_BaseId + 26,

    /// <summary>
    /// Offset 27 is the highest; offsets 22 to 27 are the start fabric type and KwStart checks.
    /// </summary>
    RST_KwStartTooSmallDistanceBetweenTubes = ActionMessage.RST_BaseId + 27
}
