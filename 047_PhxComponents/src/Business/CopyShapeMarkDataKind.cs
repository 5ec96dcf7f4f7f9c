/*
 * Chooses where mark point attributes are copied: the mirrored point, all sizes, or both.
 */
namespace Phx.Components.Business
{
    public enum CopyShapeMarkDataKind
    {
        CopyShapeMarkPointAttributesToMirroredShapeMarkPoint,
        CopyShapeMarkPointAttributesToAllSizes,
        CopyShapeMarkPointAttributesToAllSizesAndInAllSizesToMirroredShapeMarkPoint
    }
}
