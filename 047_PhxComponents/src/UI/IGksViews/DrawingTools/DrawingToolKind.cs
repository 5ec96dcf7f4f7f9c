/*
 * Enumerates the drawing tools by kind. Several tools come as a _GKS and _NLS pair, while others,
 * such as Pointer, Eraser, Text and Urban, stand alone.
 */
namespace Phx.Components.UI.IGksViews.DrawingTools
{
    /// <summary>
    /// No member has an explicit value, so the thirty members are numbered 0 to 29 in order and
    /// default(DrawingToolKind) is Pointer; inserting a member renumbers every later one.
    /// </summary>
    public enum DrawingToolKind
    {
        Pointer,
        Eraser,

        NewHorizontalDimension,
        NewVerticalDimension,

        NewHorizontalControlDimension_GKS,
        NewHorizontalControlDimension_NLS,

        NewVerticalControlDimension_GKS,
        NewVerticalControlDimension_NLS,

        NewSymmetricalShapeLinePoint,
        NewAsymmetricalShapeLinePoint,

        NewSymmetricalShapeMarkPoint,
        NewAsymmetricalShapeMarkPoint,

        RemoveSymmetry,
        MakeSymmetrical,
        MirrorPointsVerticalOnOriginPointAxis,
        MirrorPointsHorizontalOnAnyPointAxis,
        MirrorPointsVerticalOnAnyPointAxis,

        JoinPointsHorizontal_GKS,
        JoinPointsHorizontal_NLS,
        JoinPointsVertical_GKS,
        JoinPointsVertical_NLS,
        RemoveJoinOfPoints,

        CopyDimension,
        CopyProperties,

        Text,

        NewKnittingRange,

        CombineFabricPieces,

        Urban,

        MoveAnchorOfBaseShapeElement,
        MoveAnchorOfAdditionalShapeElement
    }
}
