/*
 * Names what shape line data to copy (geometry, attributes, mark line points or behavior) and
 * where to: all sizes, the mirrored line, or both. Values follow declaration order from zero.
 */
namespace Phx.Components.Business
{
    public enum CopyShapeLineDataKind
    {
        CopyShapeLineGeometryToAllSizes,
        CopyShapeLineAttributesToMirroredLine,
        CopyShapeLineAttributesToAllSizes,
        CopyShapeLineAttributesToAllSizesAndInAllSizesToMirroredLine,
        CopyShapeMarkLinePointsToMirroredShapeLine,
        CopyShapeMarkLinePointsToAllSizes,
        CopyShapeMarkLinePointsToAllSizesAndInAllSizesToMirroredLine,
        CopyShapeLineBehaviorToAllSizes,
    }
}
