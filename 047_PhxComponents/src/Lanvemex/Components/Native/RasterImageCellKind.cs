/*
 * Classifies a hit-tested Nd position as the cell itself or as one of four bar kinds above or
 * below it.
 */
namespace Phx.Components.Native
{
    public enum RasterImageCellKind
    {
        BarAboveSolidColor,
        BarAboveSecondStitchLength,
        BarAboveRowColor,
        BarAboveWarpRotation,

        Cell,

        BarBelowSolidColor,
        BarBelowSecondStitchLength,
        BarBelowRowColor,
        BarBelowWarpRotation,
    }
}
