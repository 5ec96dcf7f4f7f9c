/*
 * Line-shape variant of the shape-mark operations: it recomputes a line-dependent mark's absolute
 * position from the knitting ranges of the mark's single shape.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.LineShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

namespace Phx.Components.Business
{
    internal class ShapeMarkBusinessForLineShape : ShapeMarkBusinessBase, Phx.Components.Business.LineShape.IShapeMarkBusinessForLineShape
    {
        internal ShapeMarkBusinessForLineShape(ShapingLineShape shaping) : base(shaping)
        {
        }

        #region Common
        public new ShapingLineShape Shaping => base.Shaping as ShapingLineShape;
        #endregion

        /// <summary>
        /// The knitting ranges are fetched anew on each call for the mark's own single shape and
        /// passed straight into the update. A null mark is not guarded against here.
        /// </summary>
        public void UpdateLineDependentAbsolutePosition(ITableItemShapeMarkViewModel tableItemShapeMark)
        {
            var geometricalOutlines = Shaping.SingleShapeBusinessBaseInternal.GetKnittingRangesForLineShape(
                tableItemShapeMark.SingleShapeDataViewModel);
            Shaping.SingleShapeBusinessBaseInternal.UpdateShapeMarksLineDependentAbsolutePositionForLineShape(
                tableItemShapeMark, geometricalOutlines);
        }
    }
}
