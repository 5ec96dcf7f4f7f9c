/*
 * Visual for an Ma segment: a full-height column band across the panel that starts at the
 * segment's StartPosition cell and is Count cells wide. CreateGeometry waits for a non-default
 * NdAreaCellSize and then builds SegmentRect. Draw fills and strokes that rect and, when HasError
 * is set, adds a dashed ErrorPen outline. The tooltip shows the segment number, kind, start,
 * column count and rectangle.
 */
using Phx.Components.Business;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals
{
    public sealed class MaSegmentVisual : DrawingVisualBase
    {
        public MaSegmentVisual (VisualHostBase drawingViewVisualHost,
                                  double zoomValue,
                                  MaSegmentModel maSegmentModel) : base (drawingViewVisualHost, zoomValue)
        {
            StandardFillBrush = Brushes.Transparent;

            MaSegmentModel = maSegmentModel;

            if (false /* MaSegmentModel.MaSegment.KaSegmentKind == KaSegmentKind.Unknown (other version) */)
            {
                HasError = true;

                // The error pen is red and 2 thick, with dashes of 3 and gaps of 2 in units of the
                // pen thickness.
                ErrorPen = new Pen(Brushes.Red, 2)
                {
                    DashStyle = new DashStyle
                    {
                        Dashes =
                        {
                            3,
                            2
                        }
                    }
                };

                PenDefaultThickness = 2;

                StandardPenBrush = Brushes.Yellow;
            }

            Refresh();
        }
        public MaSegmentModel MaSegmentModel { get; }
        public Rect SegmentRect { get; set; }
        private Pen ErrorPen { get; }
        private bool HasError { get; }


        public override void Draw (DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            // Unlike the tile visuals, this passes the fill brush through; the constructor sets it
            // to Transparent.
            drawingContext.DrawRectangle(fillBrush, pen, SegmentRect);

            if (HasError == true)
            {
                drawingContext.DrawRectangle(Brushes.Transparent, ErrorPen, SegmentRect);
            }
        }
        public override void InitScreenTip (Phx.Components.UI.BasicControls.Controls.ScreenTipWithErrorState screenTip)
        {
            screenTip.Header = $"Segment#  {MaSegmentModel.MaSegment.Number}";
            screenTip.Description = $"SegmentKind:{MaSegmentModel.MaSegment.KaSegmentKind} " +
                                    $"\nStart: {MaSegmentModel.MaSegment.StartPosition} " +
                                    $"\nColumnCount: {MaSegmentModel.MaSegment.Count} " +
                                    $"\n{SegmentRect}";
        }
        internal override void CreateGeometry ()
        {
            // No cell size yet means no geometry; SegmentRect keeps its last value.
            if (VisualHostBase.NdAreaCellSize == default)
            {
                return;
            }

            SegmentRect = CreateSegmentRect(VisualHostBase.NdAreaCellSize);
        }
        internal override void RestyleVisualStateBasedFillBrush (ref Brush fillBrush)
        {
            
        }
        internal override void RestyleVisualStateBasedPen (Pen pen)
        {
            
        }

        private Rect CreateSegmentRect (Size ndAreaCellSize)
        {
            if (HasError == true)
            {
                // In the error case the band is shifted right by 1 and narrowed by 1, so the
                // dashed outline sits inside the cell edge. StartPosition 3, Count 2 and cell
                // width 10 give x 31 and width 19.
                return new Rect(new Point(MaSegmentModel.MaSegment.StartPosition * ndAreaCellSize.Width + 1, 0),
                                new Size(MaSegmentModel.MaSegment.Count * ndAreaCellSize.Width - 1, VisualHostBase.VirtualPanelSizeOfExecutionArea.Height));
            }
            
            // In the normal case the same inputs give x 30 and width 20. Top is 0 and the height
            // spans the whole virtual panel.
            return new Rect(new Point(MaSegmentModel.MaSegment.StartPosition * ndAreaCellSize.Width, 0),
                            new Size(MaSegmentModel.MaSegment.Count * ndAreaCellSize.Width, VisualHostBase.VirtualPanelSizeOfExecutionArea.Height));
        }
    }
}
