/*
 * Adds to the line-shape and shape-mark bases one update of a shape mark's absolute position that
 * depends on its line.
 */
using Phx.Components.Business.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

namespace Phx.Components.Business.LineShape;

public interface IShapeMarkBusinessForLineShape : IShapingBusinessForLineShapeBase, IShapeMarkBusinessBase
{
    void UpdateLineDependentAbsolutePosition(ITableItemShapeMarkViewModel tableItemShapeMark);
}
