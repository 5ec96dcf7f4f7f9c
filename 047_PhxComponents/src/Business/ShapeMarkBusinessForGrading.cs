/*
 * Grading variant of the shape-mark operations: it recalculates a line-dependent mark's absolute
 * position in centimetres by handing the mark to the grading shaping's single-shape business.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;

namespace Phx.Components.Business
{
    internal class ShapeMarkBusinessForGrading : ShapeMarkBusinessBase, Phx.Components.Business.Grading.IShapeMarkBusinessForGrading
    {
        internal ShapeMarkBusinessForGrading(ShapingGrading shaping) : base(shaping)
        {
        }

        #region Common
        public new ShapingGrading Shaping => base.Shaping as ShapingGrading;
        #endregion

        /// <summary>
        /// Does nothing for a null mark, a free mark, a mark without a shape line, or one whose
        /// single shape is missing. Otherwise it delegates, passing null as the second argument.
        /// </summary>
        public void UpdateLineDependentAbsolutePositionInCm(ITableItemShapeMarkViewModel tableItemShapeMarkViewModel)
        {
            if (tableItemShapeMarkViewModel == null)
            {
                return;
            }

            if (tableItemShapeMarkViewModel.ShapeMarkKind.Equals(Components.Data.PatternData.Shape.ShapeMarkKind.Free))
            {
                return;
            }

            if (tableItemShapeMarkViewModel.TableItemShapeLineViewModel == null)
            {
                return;
            }

            if (tableItemShapeMarkViewModel.SingleShapeDataViewModel.SingleShape == null)
            {
                return;
            }

            Shaping.SingleShapeBusinessBaseInternal.UpdateShapeMarksLineDependentAbsolutePositionInCm(
                tableItemShapeMarkViewModel, null);
        }
    }
}
