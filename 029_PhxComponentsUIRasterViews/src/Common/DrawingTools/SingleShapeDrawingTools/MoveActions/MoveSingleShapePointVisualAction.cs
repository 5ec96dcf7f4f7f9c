/*
 * Moves a single-shape point visual to an absolute position: the start point captured at
 * construction plus the total drag offset, so repeated calls do not accumulate. An optional
 * mirrored point moves by the same offset with X negated.
 */
using System.Windows;
using Phx.Components.Data;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.SingleShapeDrawingTools.MoveActions;

internal abstract class MoveSingleShapePointVisualAction<T> : MoveSingleShapePartVisualActionBase<T>
    where T : SingleShapePointVisualMoveable
{
    private SingleShapePointVisualMoveable mirroredShapeLinePointVisual;

    internal MoveSingleShapePointVisualAction(SingleShapeVisualHost singleShapeVisualHost,
        T singleShapePointVisualMoveable) : base(singleShapeVisualHost, singleShapePointVisualMoveable) =>
        StartUiPointInStitches = singleShapePointVisualMoveable.UiPointInStitches;

    private Point StartUiPointInStitches { get; }
    private Point MirroredStartUiPointInStitches { get; set; }

    public SingleShapePointVisualMoveable MirroredShapeLinePointVisual
    {
        get => mirroredShapeLinePointVisual;
        set
        {
            // The mirrored start is captured when a non-null point is assigned; assigning null
            // keeps the old start.
            mirroredShapeLinePointVisual = value;
            if (mirroredShapeLinePointVisual != null)
                MirroredStartUiPointInStitches = MirroredShapeLinePointVisual.UiPointInStitches;
        }
    }

    public SingleShapePointVisualMoveable SingleShapePointVisualMoveable =>
        (SingleShapePointVisualMoveable)DrawingVisual;

    public override void MoveDelta(Position<int> deltaRowsColumns)
    {
        deltaRowsColumns = AdjustDeltaToFixedDirection(deltaRowsColumns);

        // Rows are subtracted from Y: a start of (10,10) with a delta of X=2, Y=3 gives (12,7);
        // the mirror at (10,10) would go to (8,7).
        var newPoint = StartUiPointInStitches.AdditionX(deltaRowsColumns.X).SubtractY(deltaRowsColumns.Y);
        SingleShapePointVisualMoveable.MoveAbsoluteTo(newPoint);
        if (MirroredShapeLinePointVisual != null)
        {
            newPoint = MirroredStartUiPointInStitches.SubtractX(deltaRowsColumns.X).SubtractY(deltaRowsColumns.Y);
            MirroredShapeLinePointVisual.MoveAbsoluteTo(newPoint);
        }
    }
}
