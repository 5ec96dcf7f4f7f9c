/*
 * Fill source of a shape element: a plain area or an image.
 */
namespace Phx.Components.Data.PatternData.Shape
{
    public enum FillKind
    {
        Plane = 0,
        Image = 1,
    }
}
