/*
 * Places and draws the evidence-message pin for one control-data kind. CreateGeometry looks up
 * that kind in the raster image's CD-area information and puts the pin image so that its bottom
 * centre sits at the middle of the matching cell span, on the model's row. Draw then shows either
 * a highlighted copy of that image on mouse over or the base rendering. Draw depends on
 * CurrentImage and ImageContainerRect, which CreateGeometry sets.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.PinVisuals
{
    public sealed class ControlDataPinEvidenceMessageVisual : EvidenceMessagePinVisualBase
    {
        public ControlDataPinEvidenceMessageVisual(VisualHostBase drawingViewVisualHost, double zoomValue, EvidenceUiControlDataPinModel controlDataPinModelBase) : base(drawingViewVisualHost, zoomValue, controlDataPinModelBase)
        {
            Refresh();
        }

        /// <summary>
        /// The cast throws if the base was given another pin model type. The constructor only
        /// accepts EvidenceUiControlDataPinModel, so the cast holds for instances built through it.
        /// </summary>
        private EvidenceUiControlDataPinModel ControlDataPinModel =>
            (EvidenceUiControlDataPinModel)PinModelBase;

        public override void Draw(DrawingContext drawingContext,
            Brush? fillBrush,
            Pen? pen)
        {
            if (DrawingVisualState.IsMouseOver)
            {
                // On mouse over, only the highlighted image is drawn, and the base drawing is
                // skipped. The fill brush and pen are ignored in that case.
                var focusImage = HighlightBitmap(CurrentImage);
                drawingContext.DrawImage(focusImage, ImageContainerRect);
            }
            else
            {
                base.Draw(drawingContext, fillBrush, pen);
            }
        }

        internal override void CreateGeometry()
        {
            if (VisualHostBase
                is DrawingViewCdAreaVisualHost drawingViewCdAreaVisualHost)
            {
                _ = drawingViewCdAreaVisualHost
                    .RasterImageControlDataKindGlobalStatusEchoModels;
            }

            // Each early return leaves CurrentImage and ImageContainerRect as they were, so the
            // pin keeps its last placement.
            if (VisualHostBase is not DrawingViewVisualHostBase drawingViewVisualHost)
            {
                return;
            }

            if (ControlDataPinModel == null)
            {
                return;
            }

            if (drawingViewVisualHost.RasterImage is not { } cachedRasterImage)
            {
                return;
            }

            // Every entry whose kind matches overwrites the placement, so the last match wins.
            // With no match, the placement is left unchanged.
            foreach (var rasterImageControlDataKindInfo in cachedRasterImage.GetCdAreaVisibleInformation())
            {
                var (kind, attachedToExecutableCellX, lengthInExecutableCells) =
                    rasterImageControlDataKindInfo;
                if (kind == ControlDataPinModel.RasterImageControlDataKind)
                {
                    // The span length is used as the width without scaling by the cell width. The
                    // height comes from the needle-area cell height.
                    var cellSize = new Size(lengthInExecutableCells,
                        VisualHostBase.NdAreaCellSize.Height);
                    // Rows count upward from the bottom of the panel. For example, with a panel
                    // height of 400, a cell height of 10 and row 0, the cell top is 400 − 1 × 10 =
                    // 390, and the centre after the next lines is 395.
                    var itemStitchCenter = new Point(attachedToExecutableCellX,
                        VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - (
                            ControlDataPinModel.UiRowPosition + 1) * cellSize.Height);
                    itemStitchCenter = itemStitchCenter.AdditionX(cellSize.Width * 0.5);
                    itemStitchCenter = itemStitchCenter.AdditionY(cellSize.Height * 0.5);
                    // At zoom 28 or above, the large image is used. Below that, the small one is
                    // used.
                    CurrentImage = ZoomValue >= 28
                        ? ImageLarge
                        : ImageSmall;
                    // The image is centred horizontally on the cell centre, and its bottom edge
                    // rests on that centre point.
                    ImageContainerRect = new Rect(itemStitchCenter
                        .SubtractX(CurrentImage.PixelWidth / 2d)
                        .SubtractY(CurrentImage.PixelHeight),
                        new Size(CurrentImage.PixelWidth,
                            CurrentImage.PixelHeight));
                }
            }
        }
    }
}
