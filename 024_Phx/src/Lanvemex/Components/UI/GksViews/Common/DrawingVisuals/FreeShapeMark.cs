/*
 * Builds the curve of a free shape mark as one cubic Bézier from the local origin to the inherited
 * UiPointInCmOrStitches. The constructor stores the view model, sets opacity to 0.8, builds the
 * geometry and then starts drawing. CreateGeometries derives two control points from the end point
 * and publishes all four points through StartPoint, FirstFulcrum, SecondFulcrum and EndPoint. It
 * stores the frozen result in AnchorGeometry. Draw adds nothing to the base drawing.
 */
using System;
using System.Windows;
using System.Windows.Media;

using ActiproSoftware.Windows.Media;

using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    internal sealed class FreeShapeMark : ShapeMarkBase
    {
        #region Constructor(s)

        internal FreeShapeMark(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, FreeShapeMarkViewModel freeShapeMarkViewModel, bool isMarkPointImagesVisible)
            : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, freeShapeMarkViewModel, isMarkPointImagesVisible)
        {
            FreeShapeMarkViewModel = freeShapeMarkViewModel;
            Opacity = 0.8;
            CreateGeometries();
            InitiateDrawing();
            // Dash array {3} with offset 0 makes dashes and gaps each three pen thicknesses long,
            // because WPF measures dash lengths in multiples of the pen thickness.
            DashedStyle = new DashStyle(new double[] { 3 }, 0);
        }

        #endregion

        #region Properties

        public Geometry AnchorGeometry { get; set; }

        public DashStyle DashedStyle { get; }

        public Point EndPoint { get; set; }

        public Point FirstFulcrum { get; set; }

        public FreeShapeMarkViewModel FreeShapeMarkViewModel { get; }

        public Point SecondFulcrum { get; set; }

        public Point StartPoint { get; set; }

        #endregion

        #region Methods

        internal override void CreateGeometries()
        {
            base.CreateGeometries();

            // The curve uses local coordinates, so it always starts at the origin and only the end
            // point varies.
            Point posStart = new Point(0, 0);
            Point posEnd = UiPointInCmOrStitches;

            GeometryGroup drawMarkGeometryGroup = new GeometryGroup();

            double distanceX = Math.Abs(posEnd.X - posStart.X);
            double distanceY = Math.Abs(posEnd.Y - posStart.Y);

            // The horizontal control-point shifts stay 0 unless the end lies within 10 units of
            // the start horizontally. In that case a 10-unit sideways push keeps the control
            // points off the start-end line.
            int playX1 = 0;
            int playX3 = 0;

            //prevents parallelogram
            if (distanceX < 10)
            {
                // When both distances are under 10, the shifts point in opposite directions; end
                // (5,3) gives playX1 -10 and playX3 +10.
                if (distanceY < 10)
                {
                    //verticel
                    if (posEnd.X > posStart.X)
                    {
                        playX1 = -10;
                        playX3 = 10;
                    }
                    else
                    {
                        playX1 = 10;
                        playX3 = -10;
                    }
                }
                else
                {
                    // A near-vertical line pushes both control points 10 units toward the side the
                    // end lies on.
                    if (posEnd.X > posStart.X)
                    {
                        playX1 = 10;
                        playX3 = 10;
                    }
                    else
                    {
                        playX1 = -10;
                        playX3 = -10;
                    }
                }
            }

            // Vertical shifts are a third of the vertical distance and are negated when the end
            // has the larger Y. End (30,60) gives -20 for both, so the control points are (0,20)
            // and (30,40).
            double playY1 = distanceY / 3;
            double playY3 = distanceY / 3;

            if (posEnd.Y > posStart.Y)
            {
                playY1 = -playY1;
                playY3 = -playY3;
            }

            //prevents wrong output when line is straight
            if (distanceY < 10)
            {
                // On a nearly horizontal line a third of the distance would be under 10/3, so
                // fixed ±10 shifts replace it. End (50,2) gives control points (0,10) and (50,12),
                // both on the same side.
                if (distanceX < 10)
                {
                    playY1 = 10;
                    playY3 = -10;
                }
                else
                {
                    if (posStart.Y > posEnd.Y)
                    {
                        playY1 = 10;
                        playY3 = -10;
                    }
                    else
                    {
                        playY1 = -10;
                        playY3 = 10;
                    }
                }
            }

            Point fulcrum1 = new Point(posStart.X + playX1, posStart.Y - playY1);
            Point fulcrum3 = new Point(posEnd.X + playX3, posEnd.Y + playY3);
            Point posTwo = new Point(posEnd.X, posEnd.Y);

            StartPoint = posStart;
            FirstFulcrum = fulcrum1;
            SecondFulcrum = fulcrum3;
            EndPoint = posTwo;

            PathGeometry pathGeometry = new PathGeometry();
            PathFigure pathFigure = new PathFigure {
                IsFilled = false,
                StartPoint = StartPoint
            };

            // Three points in one PolyBezierSegment form exactly one cubic Bézier: two control
            // points, then the end point.
            PointCollection points = new PointCollection(3) {
                fulcrum1,
                fulcrum3,
                posTwo
            };

            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();

            PolyBezierSegment polyBezierSegment = new PolyBezierSegment {
                Points = points
            };

            pathSegmentCollection.Add(polyBezierSegment);
            pathFigure.Segments = pathSegmentCollection;
            pathGeometry.Figures.Add(pathFigure);

            drawMarkGeometryGroup.Children.Add(pathGeometry);
            // A frozen group can no longer be changed, so a new end point needs another call to
            // this method.
            drawMarkGeometryGroup.Freeze();
            AnchorGeometry = drawMarkGeometryGroup;
        }

        internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            base.Draw(drawingContext, fillBrush, pen);
        }

        #endregion
    }
}
