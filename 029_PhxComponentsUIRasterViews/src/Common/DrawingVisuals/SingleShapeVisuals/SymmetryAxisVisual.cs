/*
 * Draws a single shape's symmetry axis as a line. The line's end points are given in stitches
 * relative to the host's pending form anchor. CreateGeometry scales the anchor and end points by
 * cell size and flips Y against the panel height to get pixel positions. Draw strokes the line
 * twice: first with the base pen in dim grey, then with a white dash-dot pen, so the grey shows
 * through the gaps.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals
{
    public sealed class SymmetryAxisVisual
        : SingleShapePartVisualBase
    {
        public SymmetryAxisVisual(
            SingleShapeVisualHost singleShapeVisualHost,
            double zoomValue,
            SymmetryAxisModel symmetryAxisModel)
            : base(singleShapeVisualHost, zoomValue, symmetryAxisModel)
        {
            StandardPenBrush = Brushes.DimGray;
            // The dash pattern 16, 5, 3, 5 produces a long dash, gap, short dash, gap, in units of
            // the pen thickness.
            SymmetryAxisPen = new Pen
            {
                Brush = Brushes.White,
                DashStyle = new DashStyle
                {
                    Dashes = new DoubleCollection {
                        16, 5, 3, 5
                    }
                },
                Thickness = 1,
            };
            SymmetryAxisModel = symmetryAxisModel;
            Refresh();
        }

        public SymmetryAxisModel SymmetryAxisModel { get; set; }
        private Pen SymmetryAxisPen { get; }

        public override void Draw(DrawingContext drawingContext, Brush? fillBrush, Pen? pen)
        {
            // The fill brush is passed as null because a line has no area to fill.
            base.Draw(drawingContext, null, pen);
            base.Draw(drawingContext, null, SymmetryAxisPen);
        }

        internal override void CreateGeometry()
        {
            var cellSize = VisualHostBase.NdAreaCellSize;
            // For example, an anchor of (10, 20) with 5-unit cells becomes (50, 100). With a panel
            // height of 400, the next line turns its Y into 300.
            var itemStitchCenter =
                SingleShapeVisualHost.PendingFormAnchorPoint.Multiply(cellSize);
            itemStitchCenter.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - itemStitchCenter.Y;
            // Both end points are offset from the anchor, so moving the anchor moves the whole
            // axis.
            var startPoint =
                SymmetryAxisModel.StartPointInStitches.InvertY().Multiply(cellSize).Addition(
                    itemStitchCenter);
            var endPoint = SymmetryAxisModel.EndPointInStitches.InvertY().Multiply(cellSize)
                .Addition(itemStitchCenter);

            var geometry = new LineGeometry(startPoint, endPoint);
            geometry.Freeze();
            Geometry = geometry;
        }
    }
}
