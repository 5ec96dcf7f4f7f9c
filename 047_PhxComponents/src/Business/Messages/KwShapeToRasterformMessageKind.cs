/*
 * Lists message kinds for turning a shape into a raster form; each value is
 * ActionMessage.KWB_BaseId plus an offset, running 0 to 11 without gaps.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

public enum KwShapeToRasterformMessageKind
{
    KWB_FormpieceDataIsNotConsistent = ActionMessage.KWB_BaseId + 0,

    KWB_OutOfFormpieceDataIsNotConsistent = ActionMessage.KWB_BaseId + 1,

    KWB_NotSupportedShapeType = ActionMessage.KWB_BaseId + 2,

    KWB_LayerDefinitionForShapeWrong = ActionMessage.KWB_BaseId + 3,

    KWB_FormPiecesAreOverlappingThroughMovement = ActionMessage.KWB_BaseId + 4,

    KWB_FormPiecesPositioningProposalNotPossible = ActionMessage.KWB_BaseId + 5,

    KWB_FormPiecesUpdateNotPossibleBecauseOverlapping = ActionMessage.KWB_BaseId + 6,

    KWB_FormPiecesAddAndUpdateOfShapesNotPossible = ActionMessage.KWB_BaseId + 7,

    KWB_NoShapeInSizeFound = ActionMessage.KWB_BaseId + 8,

    KWB_AreasOfStartInconsistent = ActionMessage.KWB_BaseId + 9,

    KWB_RowLayerMissing = ActionMessage.KWB_BaseId + 10,

    /// <summary>
    /// Offset 11 is the highest here, so this kind equals KWB_BaseId + 11 and a further kind would
    /// start at + 12.
    /// </summary>
    KWB_FormPieceOutsidePatternThroughMovement = ActionMessage.KWB_BaseId + 11
}
