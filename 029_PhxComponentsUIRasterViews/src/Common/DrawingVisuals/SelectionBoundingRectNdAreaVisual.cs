/*
 * Selection outline over the Nd area: a rectangle given in cells is converted to panel pixels,
 * then filled, stroked in white and overlaid with a red dashed pen whose dash offset is animated.
 * The constructor must call CreateGeometry before checking the height, since both the animation
 * start and Draw read CurrentBoundingArea.
 */
using Phx.Components.UI.RasterViews.Common.Resources;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.VisualHosts.VisualHostServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Phx.Extensions.UI;
using Phx.Components.UI.RasterViews.Common.VisualHosts.LookUpTables;
using Phx.Components.UI.RasterViews.ViewModels.DrawingViews;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.RasterViews.Models.DrawingViews;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals
{
    public sealed class SelectionBoundingRectNdAreaVisual : DrawingVisualBase
    {
        #region Constants
        /// <summary>
        /// Rectangles this tall or taller are neither animated nor drawn.
        /// </summary>
        private const double MAX_ANIMATION_HEIGHT = 30000;
        #endregion



        #region Constructors
        public SelectionBoundingRectNdAreaVisual (VisualHostBase visualHostBase, double zoomValue, Rect rectModel)
            : base(visualHostBase, zoomValue)
        {
            RectModel = rectModel;

            #region Penstile
            StandardPen = new Pen
            {
                Brush = Brushes.White
            };

            StandardFillBrush = ColorResources.SelectionBoundingRectFillBrush;

            // A dash array of {4} with offset 2 gives dashes and gaps of 4 times the pen
            // thickness, starting 2 units into the pattern.
            PenMarchingAnts = new Pen
            {
                Thickness = 1,
                Brush = new SolidColorBrush(Colors.Red),
                DashStyle = new DashStyle(new[]
                {
                    4.0
                }, 2.0)
            };
            #endregion

            CreateGeometry();

            if (CurrentBoundingArea.Height < MAX_ANIMATION_HEIGHT)
            {
                PenMarchingAnts.DashStyle.BeginAnimation(DashStyle.OffsetProperty, Animation);
            }

            InitiateDrawing();
        }
        #endregion


        #region Properties
        internal Rect CurrentBoundingArea
        {
            get; private set;
        }
        internal Pen PenMarchingAnts { get; }
        internal Rect RectModel { get; set; }
        #endregion


        #region Methods
        public override void Draw (DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            if (CurrentBoundingArea.Height < MAX_ANIMATION_HEIGHT)
            {
                drawingContext.DrawRectangle(fillBrush, pen, CurrentBoundingArea);
                // The marching-ants pen draws over the white outline, and the fill brush is passed
                // to both calls.
                drawingContext.DrawRectangle(fillBrush, PenMarchingAnts, CurrentBoundingArea);
            }
        }
        internal override void CreateGeometry ()
        {
            // Only hosts of this type supply RasterImageHorizontalStateOffset. For other hosts
            // CurrentBoundingArea keeps its old value, which is an empty Rect on the first call.
            if (VisualHostBase is DrawingViewNdAreaVisualHostBase drawingViewNdAreaVisualHostBase)
            {
                Size rectCurrentCellSize = RectModel.Size.Multiply(VisualHostBase.NdAreaCellSize);
                double currenLeft = (drawingViewNdAreaVisualHostBase.RasterImageHorizontalStateOffset + RectModel.X) * VisualHostBase.NdAreaCellSize.Width;
                // Y is flipped because cell rows count from the panel bottom: panel height 100,
                // cell height 10, RectModel.Y 1 and a scaled height of 20 give top = 100 - 10 - 20
                // = 70. The horizontal offset is added to X before scaling.
                double currenTop = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - RectModel.Y * VisualHostBase.NdAreaCellSize.Height - rectCurrentCellSize.Height;

                CurrentBoundingArea = new Rect(new Point(currenLeft, currenTop), rectCurrentCellSize);
            }

            base.CreateGeometry();
        }
        internal override void RestyleVisualStateBasedFillBrush (ref Brush fillBrush)
        {

        }
        internal override void RestyleVisualStateBasedPen (Pen pen)
        {

        }
        #endregion
    }
}
