/*
 * Dashed rubber-band rectangle for drag selection. The start point is fixed at construction, and
 * each change of EndPoint triggers a redraw spanning the two points. Draw also stores the drawn
 * rect in CurrentBoundingArea, so that value is only current after a draw.
 */
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.VisualHosts.VisualHostServices;
using System.Windows.Media;
using System.Windows;
using Phx.Components.UI.RasterViews.Models.DrawingViews;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals
{
    public sealed class RubberBandRectangle : DrawingVisualBase
    {
        #region Fields
        private readonly Point startPoint;
        private Point endPoint;


        #endregion

        #region Constructors
        public RubberBandRectangle (VisualHostBase visualHostBase, double zoomValue, Point startPoint)
            : base(visualHostBase, zoomValue)
        {
            this.startPoint = startPoint;
            // Starting with endPoint equal to startPoint gives a zero-size rectangle until the
            // first drag.
            endPoint = startPoint;

            StandardPen = new Pen()
            {
                Thickness = 1,
                DashStyle = new DashStyle()
                {
                    Dashes =
                    {
                        2,
                        2
                    }
                },

                Brush = (SolidColorBrush) new BrushConverter().ConvertFrom("#FFC71585")
            };

            StandardFillBrush = Brushes.Transparent;

            InitiateDrawing();
        }

        #endregion


        #region Properties
        internal Rect CurrentBoundingArea
        {
            get; private set;
        }
        internal Point EndPoint
        {
            get
            {
                return endPoint;
            }
            set
            {
                // Equal points return early, so repeated moves to the same spot cause no redraw.
                if (endPoint == value)
                {
                    return;
                }

                endPoint = value;

                InitiateDrawing();
            }
        }
        #endregion


        #region Methods
        public override void Draw (DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            // Rect(Point, Point) normalises the corners, so dragging up or left still gives a
            // positive size: start (10,10) and end (4,20) give x 4, y 10, width 6, height 10.
            CurrentBoundingArea = new Rect(startPoint, endPoint);

            drawingContext.DrawRectangle(fillBrush, pen, CurrentBoundingArea);
        }
        #endregion
    }
}
