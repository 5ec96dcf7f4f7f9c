using System.Windows;
using System.Windows.Media;

using Phx.Components.Services.RuleLayerProvider;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Components.UI.UserControls.ShapeShared.Helpers;
using Phx.Extensions;
using Phx.Extensions.UI;
using static Phx.Components.UI.RasterViews.Common.Resources.ColorResources;
using static Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals.SingleShapePointVisualMoveable;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;

/// <summary>
/// Visual for showing the line between a <see cref="MainShapeLinePointVisual.MainShapeLinePointModel" /> and the next
///  one.
/// </summary>
internal class MainShapeLineEchoVisual : SingleShapePartVisualBase
{
    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="MainShapeLineEchoVisual" /> class.
    /// </summary>
    /// <param name="singleShapeVisualHost">The single shape visual host.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="mainShapeLineModel">The main shape line model.</param>
    internal MainShapeLineEchoVisual(VisualHosts.SingleShapeVisualHost singleShapeVisualHost, double zoomValue,
        MainShapeLineModel mainShapeLineModel) : base(singleShapeVisualHost,
        zoomValue, mainShapeLineModel) =>
        StandardPenBrush = DrawingEchoFill;
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the start MainShapeLinePointVisual at which the the down line should start.
    /// </summary>
    /// <value>The start MainShapeLinePointVisual.</value>
    internal MainShapeLinePointVisual? StartMainShapeLinePointVisual { get; set; }

    /// <summary>
    /// Gets or sets the end MainShapeLinePointVisual at which the the down line should end.
    /// </summary>
    /// <value>The end MainShapeLinePointVisual.</value>
    internal MainShapeLinePointVisual? EndMainShapeLinePointVisual { get; set; }
    #endregion

    #region Methods

    /// <inheritdoc />
    public override void Draw(DrawingContext drawingContext,
        Brush fillBrush,
        Pen pen)
    {
        var ndAreaCellSize = SingleShapeVisualHost.NdAreaCellSize;
        var pointA = SingleShapeVisualHost.PendingFormAnchorPoint.Multiply(ndAreaCellSize);
        pointA.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - pointA.Y;

        // A missing endpoint visual falls back to stitch origin (0,0), which then maps to the
        // anchor point.
        var startPoint = StartMainShapeLinePointVisual?.UiPointInStitches ?? new Point();
        var endPoint = EndMainShapeLinePointVisual?.UiPointInStitches ?? new Point();

        startPoint = startPoint.Multiply(ndAreaCellSize).Addition(pointA);
        endPoint = endPoint.Multiply(ndAreaCellSize).Addition(pointA);

        drawingContext.DrawLine(pen, startPoint, endPoint);

        // A marker is drawn only when the end point uses a user-defined curve type.
        if (EndMainShapeLinePointVisual != null && false /* EndMainShapeLinePointVisual.MainShapeLinePointModel.ShapeCurveTypeForMainLine == Components.Data.PatternData.Shape.ShapeCurveType.Userdefined (other version) */)
        {
            // The midpoint is end minus half of (end minus start). Example: points at x=10 and
            // x=30 give x=20.
            var midPoint = new Point(endPoint.X.Subtract((endPoint.X.Subtract(startPoint.X) / 2)), endPoint.Y.Subtract((endPoint.Y.Subtract(startPoint.Y) / 2)));
            // The marker is 3 px per zoom unit and grows to the lower right of the midpoint. A
            // white square is drawn first so that a translucent curve brush stays readable over
            // the line.
            var rectangle = new Rect(midPoint, new Size(3 * ZoomValue, 3 * ZoomValue));
            drawingContext.DrawRectangle(Brushes.White, null, rectangle);
            drawingContext.DrawRectangle(GeometryHelpers.ShapeCurveTypeUserDefinedBrush, null, rectangle);
        }
    }
    #endregion
}
