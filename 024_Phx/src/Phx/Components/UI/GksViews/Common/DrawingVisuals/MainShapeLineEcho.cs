/*
 * Draws the preview of a main shape line while it is drawn or moved: a straight line between the
 * UI points of the start and end point visuals. When the end point's line has a user-defined curve
 * type, it also draws a small marker. Callers set both point visuals, and either may be null.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.UserControls.ShapeShared.Helpers;
using Phx.Extensions;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    internal class MainShapeLineEcho : DrawingVisualBase
    {
        internal MainShapeLineEcho(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle)
            : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, false)
        {
            StandardPenBrush = ColorResource.DrawingEchoFill;
        }

        internal MainShapeLinePointMoveable StartMainShapeLinePointVisual { get; set; }

        internal MainShapeLinePointMoveable EndMainShapeLinePointVisual { get; set; }

        internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            // A missing point visual falls back to (0,0), so the line then runs to or from the
            // origin.
            Point startPoint = StartMainShapeLinePointVisual != null ? StartMainShapeLinePointVisual.UiPointInCmOrStitches : new Point();
            Point endPoint = EndMainShapeLinePointVisual != null ? EndMainShapeLinePointVisual.UiPointInCmOrStitches : new Point();

            drawingContext.DrawLine(pen, startPoint, endPoint);

            if (EndMainShapeLinePointVisual?.MainShapeLinePointViewModel.TableItemShapeLineViewModel.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
            {
                // The midpoint is the end minus half the difference; start (0,0) and end (4,6)
                // give (2,3). The marker's top-left corner is placed there, not its center, and
                // its side is 3 times ZoomRescalingFactor.
                var middlePoint = new Point(endPoint.X.Subtract(endPoint.X.Subtract(startPoint.X) / 2.0), endPoint.Y.Subtract(endPoint.Y.Subtract(startPoint.Y) / 2.0));
                var infoRect = new Rect(middlePoint, new Size(3 * ZoomRescalingFactor, 3 * ZoomRescalingFactor));

                drawingContext.DrawRectangle(Brushes.White, null, infoRect);
                drawingContext.DrawRectangle(UserControls.ShapeShared.Helpers.GeometryHelpers.ShapeCurveTypeUserDefinedBrush, null, infoRect);
            }
        }
    }
}
