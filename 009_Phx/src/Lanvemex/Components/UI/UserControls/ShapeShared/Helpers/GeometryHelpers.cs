using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.UI.BasicControls.Extensions;

namespace Phx.Components.UI.UserControls.ShapeShared.Helpers
{
    public static class GeometryHelpers
    {
        public const double MaxZoomExpansionGrading = 8;
        public const double MaxZoomExpansionLineShape = 3;

        /// <summary>
        /// These static fields are mutable and shared by every view that draws knitting range bars.
        /// </summary>
        public static double KnittingRangeControlBarWidth = 3;

        /// <summary>
        /// The icons are loaded once, when the type is first used; they are rendered at a fixed 16
        /// by 16.
        /// </summary>
        public static BitmapSource AnchorBaseShapeElementImage = ImageLibrary.LoadDrawingBrush("AnchorBasicShape16", true).CreateBitmap(16, 16);
        public static BitmapSource AnchorAdditionalShapeElementImage = ImageLibrary.LoadDrawingBrush("AnchorShapeElement16", true).CreateBitmap(16, 16);

        public static double KnittingRangeControlBarLabelHeight = 2.3;
        public static DrawingBrush ErrorBrush = ImageLibrary.LoadDrawingBrush("StateError16");
        public static DrawingBrush ShapeCurveTypeUserDefinedBrush = ImageLibrary.LoadDrawingBrush("ManualMode16");

        /// <summary>
        /// Returns the factor used to keep overlay elements readable. Below the limit it is a
        /// constant, 2 in stitch view and 1 otherwise; above the limit it shrinks with the zoom.
        /// For example, stitch view at zoom 6 with limit 3 gives 3/6*2 = 1.
        /// </summary>
        public static double CalcZoomRescalingFactor(double zoom, bool isViewInStitchUnit)
        {
            int factorEx = isViewInStitchUnit ? 2 : 1;

            double maxZoomRescalingFactor = isViewInStitchUnit ? MaxZoomExpansionLineShape : MaxZoomExpansionGrading;

            // At a zoom equal to the limit both branches give the same factor, so the curve has no
            // jump.
            if (zoom < maxZoomRescalingFactor)
                return factorEx;

            // this avoids scaling the entire graph infinitely as the zoom factor increases, e.g. when locking and changing the zoom level
            return maxZoomRescalingFactor / zoom * factorEx;
        }

        /// <summary>
        /// Gets an ellipse geometry.
        /// </summary>
        /// <param name="center">The center of the ellipse.</param>
        /// <param name="radius">The radius of the ellipse.</param>
        public static EllipseGeometry GetEllipseGeometry(Point center, Point radius, bool asFreezable = false)
        {
            return GetEllipseGeometry(center, radius.X, radius.Y, asFreezable);
        }

        /// <summary>
        /// Gets an ellipse geometry.
        /// </summary>
        /// <param name="center">The center of the ellipse.</param>
        /// <param name="radiusX">The x radius of the ellipse.</param>
        /// <param name="radiusY">The y radius of the ellipse.</param>
        public static EllipseGeometry GetEllipseGeometry(Point center, double radiusX, double radiusY, bool asFreezable = false)
        {
            EllipseGeometry ellipseGeometry = new EllipseGeometry
            {
                Center = center,
                RadiusX = radiusX,
                RadiusY = radiusY
            };

            // A frozen geometry cannot be changed later, but it can be shared across threads and
            // needs no change tracking.
            if (asFreezable)
                ellipseGeometry.Freeze();

            return ellipseGeometry;
        }

        /// <summary>
        /// The fill of the raster views' delete tools and cursor echoes (written from its callers):
        /// the given translucent colour, frozen so that every visual can share it.
        /// </summary>
        public static Brush CreateDrawingDeleteFillBrush(SolidColorBrush colorBrush)
        {
            SolidColorBrush brush = colorBrush.Clone();
            brush.Freeze();
            return brush;
        }

        internal static Point CalculateRectanglePositionFromMouseCursor(Point currentMousePosition, Size hitTestRange)
        {
            // The mouse position becomes the centre of the hit-test rectangle: a 10 by 6 range at
            // 100,50 starts at 95,47.
            double rectPositionX = currentMousePosition.X - hitTestRange.Width / 2;
            double rectPositionY = currentMousePosition.Y - hitTestRange.Height / 2;

            return new Point(rectPositionX, rectPositionY);
        }

        internal static Rect CreateHitTestRectangle(Point currentMousePosition, Size hitTestRange)
        {
            return new Rect(CalculateRectanglePositionFromMouseCursor(currentMousePosition, hitTestRange), hitTestRange);
        }
    }
}
