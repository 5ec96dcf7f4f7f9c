/*
 * Marks a referenced needle cell with an outlined rectangle and places the pin image above it.
 * CreateGeometry turns the needle position into the cell rectangle. It also places the image so
 * that its bottom centre is the cell centre. Draw outlines the cell with the given pen, then with
 * an animated red dashed pen that runs along the border. The base drawing follows on top.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.PinVisuals
{
    public sealed class NeedlePinReferenceMarkVisual : PinVisualBase
    {
        public NeedlePinReferenceMarkVisual(VisualHostBase drawingViewVisualHost, double zoomValue, NeedlePinReferenceMarkModel referenceMarkPinModel) : base(drawingViewVisualHost, zoomValue, referenceMarkPinModel)
        {
            // The pen is red and 1 unit thick. A single dash value of 4 gives equal dashes and
            // gaps of 4 × thickness, and the dash offset starts at 2.
            PenMarchingAnts = new Pen
            {
                Thickness = 1,
                Brush = new SolidColorBrush(Colors.Red),
                DashStyle = new DashStyle(new[] { 4d }, 2)
            };
            // Animating the dash offset makes the dashes move along the outline.
            PenMarchingAnts.DashStyle.BeginAnimation(DashStyle.OffsetProperty, Animation);
            Refresh();
        }

        private NeedlePinReferenceMarkModel NeedlePinModel =>
            (NeedlePinReferenceMarkModel)PinModelBase;

        private Pen PenMarchingAnts { get; }
        private Rect CellRect { get; set; }

        public override void Draw(DrawingContext drawingContext,
            Brush? fillBrush,
            Pen? pen)
        {
            // The cell is drawn twice: first with the supplied pen, then with the dashed pen over
            // it.
            drawingContext.DrawRectangle(fillBrush, pen, CellRect);
            drawingContext.DrawRectangle(fillBrush, PenMarchingAnts, CellRect);
            base.Draw(drawingContext, fillBrush, pen);
        }

        internal override void CreateGeometry()
        {
            var cellSize = VisualHostBase.NdAreaCellSize;
            // This point is the top-left of the needle's cell, with rows flipped so that model row
            // 0 sits at the bottom of the panel.
            var pinAnchorPointStitchTopLeft = new Point(
                NeedlePinModel.UiNeedlePosition.X * cellSize.Width,
                VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - (NeedlePinModel.UiNeedlePosition.Y + 1) * cellSize.Height);
            var itemStitchCenter =
                pinAnchorPointStitchTopLeft.AdditionX(cellSize.Width * 0.5)
                    .AdditionY(cellSize.Height * 0.5);

            CellRect = new Rect(pinAnchorPointStitchTopLeft,
                new Size(cellSize.Width, cellSize.Height));

            CurrentImage = ZoomValue >= 28
                ? ImageLarge
                : ImageSmall;

            // The image is centred horizontally on the cell centre, and its bottom edge sits at
            // that centre.
            ImageContainerRect = new Rect(itemStitchCenter
                .SubtractX(CurrentImage.PixelWidth / 2d)
                .SubtractY(CurrentImage.PixelHeight),
                new Size(CurrentImage.PixelWidth, CurrentImage.PixelHeight));
        }
    }
}
