/*
 * Declares grading-point queries for line shapes: which grading points may serve as a position
 * dependency for a source point along one axis, and which may take a moving anchor of a shape
 * element. It also returns a point's reference-position info and whether it lies in the left half.
 */
using System.Collections.Generic;
using Phx.Components.Business.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;

namespace Phx.Components.Business.LineShape;

public interface IGradingPointBusinessForLineShape : IShapingBusinessForLineShapeBase, IGradingPointBusinessBase
{
    /// <summary>
    /// isHorizontal selects the axis of the dependency; the candidates come back as a lazily
    /// enumerable sequence.
    /// </summary>
    IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsToSetGradingPointPositionDependencyForLineShape(ITableItemGradingPointViewModel sourceGradingPoint, bool isHorizontal);
    IEnumerable<ITableItemGradingPointViewModel> GetPossibleGradingPointsForMovingAnchor(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemGradingPointViewModel gpToMove);
    ITableItemRefPositionInfoBaseViewModel GetRefPositionInfoBaseVm(ITableItemGradingPointViewModel gp);
    bool IsLocationLeftHalf(ITableItemGradingPointViewModel gp);
}
