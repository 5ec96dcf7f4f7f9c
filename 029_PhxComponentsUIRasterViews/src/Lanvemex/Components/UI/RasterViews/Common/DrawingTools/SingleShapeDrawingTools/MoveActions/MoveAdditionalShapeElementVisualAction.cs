using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.SingleShapeDrawingTools.MoveActions
{
    class MoveAdditionalShapeElementVisualAction : MoveSingleShapePartVisualActionBase<AdditionalShapeElementVisual>
    {
        internal MoveAdditionalShapeElementVisualAction(SingleShapeVisualHost singleShapeVisualHost,
            AdditionalShapeElementVisual movingAdditionalShapeElementVisual)
            : base(singleShapeVisualHost, movingAdditionalShapeElementVisual)
        {
        }

        public AdditionalShapeElementVisual AdditionalShapeElementVisual => (AdditionalShapeElementVisual)this.DrawingVisual;

        public override void MoveCompleted()
        {
            // Only line shapes can commit an element move; for any other shaping the preview move
            // is dropped without saving.
            if (AdditionalShapeElementVisual.AdditionalShapeElementModel.SingleShapeViewModel.ShapingBase is not IShapingLineShape lineShape)
            {
                return;
            }

            // The committed delta comes from the status-info delta of the view model, not from the
            // last MoveDelta argument.
            var x = AdditionalShapeElementVisual.AdditionalShapeElementModel.SingleShapeViewModel.StatusInfoDeltaMovementRowsColumns.X;
            var y = AdditionalShapeElementVisual.AdditionalShapeElementModel.SingleShapeViewModel.StatusInfoDeltaMovementRowsColumns.Y;

            if (false /* AdditionalShapeElementVisual.AdditionalShapeElementModel.SingleShapeViewModel.DesignViewViewModel.SinglePatternDataViewModel.KnittingTechnology == Phx.Components.Data.PatternData.KnittingTechnology.Jacquard (other version) */)
            {
                // In case of jacquard, the horizontal delta is calculated on number of needles.
                // In the jacquard pattern, each dot on the first row is displayed two times horizontally on the cps pattern drawing control.
                // For each dot, only one needle is taken by the jacquard machine.
                // The delta movement must be divided by two in order to display it properly on the model.
                x = x / 2;
            }
            
            // The casts truncate toward zero, so an odd jacquard column delta loses half a needle;
            // for example 5 columns becomes 2.
            var delta = new Position<int>((int)x, (int)y);
            // The transaction scope groups the business move into one undoable step, named for
            // this kind of move.
            using (var transactionUnit = new TransactionUnit(TransactionId.MoveAdditionalMarkVisual))
            {
                lineShape.FabricPieceBusiness.MoveShapeElement(AdditionalShapeElementVisual.AdditionalShapeElementModel.ShapeElementDataViewModel, delta);
            }
            base.MoveCompleted();
        }

        public override void MoveDelta(Position<int> deltaRowsColumns)
        {
            // Applying the direction lock first keeps the preview in line with what the drag
            // allows.
            deltaRowsColumns = AdjustDeltaToFixedDirection(deltaRowsColumns);

            var ndAreaCellSize = AdditionalShapeElementVisual.VisualHostBase.NdAreaCellSize;
            // The row axis grows upward while screen Y grows downward, so Y is flipped before
            // scaling by the cell size. For example, a delta of (2, 3) with 10-pixel cells moves
            // (20, -30) pixels.
            var deltaInPixel = deltaRowsColumns
                .ToPoint()
                .InvertY()
                .Multiply(ndAreaCellSize);

            AdditionalShapeElementVisual.MoveDeltaTo(deltaInPixel);
        }
    }
}
