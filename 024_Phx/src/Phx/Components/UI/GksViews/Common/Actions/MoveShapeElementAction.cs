/*
 * Drags an additional shape element and writes its new position back on release. The constructor
 * first takes the element's main lines, main line points and origin marks out of the visual
 * collection. MoveDelta adds each delta to a running offset and moves the element visual.
 * MoveCompleted passes that offset to whichever shaping business applies, inside one transaction.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Extensions.UI;
using System.Linq;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.Actions
{
    /// <summary>
    /// Bewegt ein <see cref="AdditionalActiveShapeElement"/>
    /// </summary>
    internal class MoveShapeElementAction : MoveDrawingVisualActionBase<AdditionalActiveShapeElement>
    {
        /// <summary>
        /// Starts at (0,0) and sums every adjusted delta, kept in the element's unrotated frame.
        /// </summary>
        private Point newAbsolutePosition;

        internal MoveShapeElementAction(DrawingVisualHosts.SingleShapeVisualHostBase singleShapeVisualHostBase, AdditionalActiveShapeElement additionalShapeElement)
            : base(singleShapeVisualHostBase, additionalShapeElement)
        {

            var shapeElementDataViewModel = additionalShapeElement.AdditionalShapeElementViewModel.ShapeElementDataViewModel;

            //MainShapeLineViewModel MainShapeLinePointViewModel OriginShapeMarkViewModel
            var mainLinesToRemove = this.SingleShapeVisualHostBase.VisualCollection.OfType<MainShapeLine>().Where(item => item.MainShapeLineViewModel.ShapeElementDataViewModel.Equals(shapeElementDataViewModel)).ToList();
            this.SingleShapeVisualHostBase.VisualCollection.RemoveRange(mainLinesToRemove);

            var mainPointsToRemove = this.SingleShapeVisualHostBase.VisualCollection.OfType<MainShapeLinePointBase>().Where(item => item.MainShapeLinePointViewModel.ShapeElementDataViewModel.Equals(shapeElementDataViewModel)).ToList();
            this.SingleShapeVisualHostBase.VisualCollection.RemoveRange(mainPointsToRemove);

            var originMarksToRemove = this.SingleShapeVisualHostBase.VisualCollection.OfType<OriginShapeMark>().Where(item => item.OriginShapeMarkViewModelBase.ShapeElementDataViewModel.Equals(shapeElementDataViewModel)).ToList();
            this.SingleShapeVisualHostBase.VisualCollection.RemoveRange(originMarksToRemove);
        }

        public override void MoveCompleted()
        {
            // Only elements backed by an AdditionalShapeElementViewModel are written back; for any
            // other element the move is dropped.
            if (this.DrawingVisual.SingleShapePartViewModelBase is not AdditionalShapeElementViewModel additionalShapeElementViewModel)
            {
                return;
            }

            // The shaping business is cast to both interfaces. Either cast may be null, and if the
            // business implements both, both calls below run in the same transaction.
            IShapingGrading? shapingGradingBusiness = additionalShapeElementViewModel.GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness as IShapingGrading;
            IShapingLineShape? shapingLineShapeBusiness = additionalShapeElementViewModel.GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness as IShapingLineShape;

            using TransactionUnit transaction = new TransactionUnit(TransactionId.EditLineShapePart_Move, true);
            if (shapingLineShapeBusiness != null)
            {
                // The line-shape path takes the offset as an integer position through
                // ToPositionInt, while the grading path below takes the Point as it is. Both get
                // the Y value passed through InvertY.
                shapingLineShapeBusiness.FabricPieceBusiness.MoveShapeElement(additionalShapeElementViewModel.ShapeElementDataViewModel, this.newAbsolutePosition.InvertY().ToPositionInt());
            }

            shapingGradingBusiness?.FabricPieceBusiness.MoveShapeElement(additionalShapeElementViewModel.ShapeElementDataViewModel, this.newAbsolutePosition.InvertY());
        }

        public override void MoveDelta(Point delta)
        {
            delta = this.AdjustDeltaToFixedDirection(delta);

            int rotationAngle = this.DrawingVisual.RotationAngle;
            // The delta is added in the visual's rotated frame and the result is rotated back, so
            // the stored offset stays unrotated.
            this.newAbsolutePosition = this.newAbsolutePosition.Rotate(rotationAngle).Addition(delta).Rotate(-rotationAngle);
            this.DrawingVisual.MoveAbsoluteTo(this.newAbsolutePosition);
        }
    }
}
