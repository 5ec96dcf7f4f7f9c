/*
 * Names the two reference positions: the shape element itself, or the base.
 */
namespace Phx.Components.Data.PatternData.Shape;

public enum ShapeElementReferencePosition
{
    ShapeElement,
    Base
}
