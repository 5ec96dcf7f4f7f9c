/*
 * Declares the grading variant of the shape-mark operations, adding one member to its three base
 * interfaces.
 */
using Phx.Components.Business.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

namespace Phx.Components.Business.Grading
{
    /// <summary>
    /// Calculation of shapes.
    /// </summary>
    public interface IShapeMarkBusinessForGrading : IShapingBusinessForGradingBase, IShapingBusinessBase, IShapeMarkBusinessBase
    {
        /// <summary>
        /// Acts on one mark item per call and returns nothing.
        /// </summary>
        void UpdateLineDependentAbsolutePositionInCm(ITableItemShapeMarkViewModel tableItemShapeMarkViewModel);
    }
}
