/*
 * Drag action for an origin handle. All behaviour comes from MoveGradingPointActionBase, and the
 * constructor only forwards the host and the dragged mark to it.
 */
using Phx.Components.UI.GksViews.Common.DrawingVisuals;

namespace Phx.Components.UI.GksViews.Common.Actions
{
    /// <summary>
    /// Bewegt einen ausgewählten origin-Griff
    /// </summary>
    internal class MoveOriginShapeMarkAction : MoveGradingPointActionBase<OriginShapeMark>
    {
        internal MoveOriginShapeMarkAction(DrawingVisualHosts.SingleShapeVisualHostBase singleShapeVisualHostBase, OriginShapeMark movingOriginShapeMark)
            : base(singleShapeVisualHostBase, movingOriginShapeMark)
        {
        }
    }
}
