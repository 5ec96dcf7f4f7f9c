/*
 * Drags a control dimension visual. MoveDelta filters the delta by the allowed direction and
 * shifts the drawing by cell-sized pixel steps. MoveCompleted writes the row and column movement
 * held by the view model into the dimension's Offset inside a transaction.
 */
using System.Windows;
using Phx.Components.Data;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.SingleShapeDrawingTools.MoveActions
{
    class MoveControlDimensionVisualAction : MoveSingleShapePartVisualActionBase<ControlDimensionVisual>
    {
        internal MoveControlDimensionVisualAction(SingleShapeVisualHost singleShapeVisualHost,
            ControlDimensionVisual movingControlDimensionVisual)
            : base(singleShapeVisualHost, movingControlDimensionVisual)
        {
        }

        public ControlDimensionVisual ControlDimensionVisual => (ControlDimensionVisual)this.DrawingVisual;

        public override void MoveCompleted()
        {
            using (var transactionUnit = new TransactionUnit(TransactionId.MoveControlDimension))
            {
                var item = ControlDimensionVisual.ControlDimensionModel;
                // The committed delta is read from the view model's
                // StatusInfoDeltaMovementRowsColumns, not from any argument passed to MoveDelta.
                var delta = item.SingleShapeViewModel.StatusInfoDeltaMovementRowsColumns.ToPositionInt();
                // Only one axis is applied: a horizontal dimension takes the row change and a
                // vertical one the column change. For 3 columns and -2 rows, a horizontal Offset
                // drops by 2 and a vertical one rises by 3.
                if (item.TableItemControlDimensioningViewModel.IsHorizontal)
                {
                    item.TableItemControlDimensioningViewModel.Offset += delta.Y;
                }
                else
                {
                    item.TableItemControlDimensioningViewModel.Offset += delta.X;
                }
            }
            // This runs after the transaction unit has been disposed.
            base.MoveCompleted();
        }

        public override void MoveDelta(Position<int> deltaRowsColumns)
        {
            deltaRowsColumns = this.AdjustDeltaToFixedDirection(deltaRowsColumns);

            var ndAreaCellSize = ControlDimensionVisual.VisualHostBase.NdAreaCellSize;
            var deltaInPixel = deltaRowsColumns
                .ToPoint()
                .InvertY()
                .Multiply(ndAreaCellSize);

            ControlDimensionVisual.MoveDeltaTo(deltaInPixel);
        }
    }
}
