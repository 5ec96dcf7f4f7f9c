/*
 * Draws a needle evidence-message pin together with any back-reference rectangles tied to its
 * message data. CreateGeometry turns the needle's cell position into a pixel-aligned image
 * rectangle whose bottom centre sits at the cell centre. It also builds a frozen group of
 * rectangles from the model's back-reference data. Draw paints the rectangles first and the pin
 * image over them, highlighting the image on mouse over. The screen tip reuses the base
 * description with a trailing line break.
 */
using System.Text;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Data.PatternData;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.PinVisuals
{
    public sealed class NeedlePinEvidenceMessageVisual : EvidenceMessagePinVisualBase
    {
        public NeedlePinEvidenceMessageVisual(VisualHostBase drawingViewVisualHost, double zoomValue, EvidenceUiNeedlePinModel pinModelBase) : base(drawingViewVisualHost, zoomValue, pinModelBase)
        {
            Refresh();
        }

        /// <summary>
        /// This group is null when the model carries no back-reference rectangles. It is frozen
        /// once built.
        /// </summary>
        private GeometryGroup? BackReferenceRectangles { get; set; }
        private EvidenceUiNeedlePinModel NeedlePinModel => (EvidenceUiNeedlePinModel)PinModelBase;

        public override void Draw(DrawingContext drawingContext,
            Brush? fillBrush,
            Pen? pen)
        {
            // The rectangles are painted before the image so that the pin stays on top of them.
            if (BackReferenceRectangles is not null)
            {
                drawingContext.DrawGeometry(fillBrush, pen, BackReferenceRectangles);
            }

            // Needle image
            if (DrawingVisualState.IsMouseOver)
            {
                var focusImage = HighlightBitmap(CurrentImage);
                drawingContext.DrawImage(focusImage, ImageContainerRect);
            }
            else
            {
                base.Draw(drawingContext, fillBrush, pen);
            }
        }

        public override void InitScreenTip(Phx.Components.UI.BasicControls.Controls.ScreenTipWithErrorState screenTip)
        {
            base.InitScreenTip(screenTip);
            var text = new StringBuilder();
            // If Description isn't a string, `as` yields null, and the description becomes just a
            // line break.
            text.AppendLine(screenTip.Description as string);
            screenTip.Description = text.ToString();
        }

        internal override void CreateGeometry()
        {
            var cellSize = VisualHostBase.NdAreaCellSize;
            CurrentImage = ZoomValue >= 28
                ? ImageLarge
                : ImageSmall;
            // Adding 0.5 before the int cast rounds non-negative X to a whole pixel. For example,
            // X = 3 with a cell width of 9.3 gives 27.9 + 0.5 = 28.4, which becomes 28.
            var itemStitchCenter =
             new Point((int)(NeedlePinModel.UiNeedlePosition.X * cellSize.Width + 0.5),
                 VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - (NeedlePinModel.UiNeedlePosition.Y + 1) * cellSize.Height);
            itemStitchCenter = itemStitchCenter.AdditionX(cellSize.Width * 0.5);
            itemStitchCenter = itemStitchCenter.AdditionY(cellSize.Height * 0.5);

            // Left and top are rounded the same way, so the image lands on whole pixels.
            var left = (int)(itemStitchCenter.X - CurrentImage.PixelWidth / 2d + 0.5);
            var top = (int)(itemStitchCenter.Y - CurrentImage.PixelHeight + 0.5);
            var imageContainerRect = new Point(left, top);
            ImageContainerRect = new Rect(imageContainerRect,
                new Size(CurrentImage.PixelWidth,
                    CurrentImage.PixelHeight));
            if (PinModelBase.EvidenceMessageDataBackReferenceRectangles is not null)
            {
                var group = new GeometryGroup();
                foreach (var rectangle in
                         PinModelBase.EvidenceMessageDataBackReferenceRectangles.Rectangles)
                {
                    // Width and height count cells inclusively, hence the +1. The top-left uses
                    // rectangle.Y, so the rectangle covers rows Y − Height through Y. For example,
                    // Y = 5 and Height = 2 span rows 3 to 5.
                    group.Children.Add(new RectangleGeometry(new Rect(
                        new Point(rectangle.X * cellSize.Width, VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - (rectangle.Y + 1) * cellSize.Height),
                        new Size((rectangle.Width + 1) * cellSize.Width, (rectangle.Height + 1) * cellSize.Height))));
                }

                // Freezing makes the group read-only before it is stored and drawn repeatedly.
                group.Freeze();
                BackReferenceRectangles = group;
            }
            else
            {
                BackReferenceRectangles = null;
            }
        }
    }
}
