/*
 * Draws the pending form's anchor as a small filled circle with an anchor icon inside it. The
 * constructor takes the anchor's stitch position from the model, loads a 16×16 bitmap, and calls
 * Refresh. CreateGeometry places the circle and works out iconRect, which Draw then uses to paint
 * the bitmap over the filled circle. The base receives null as its part model, so this visual has
 * no shape part behind it.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Extensions.Media.Imaging;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Extensions.UI;
using Phx.Translation;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals
{
    public sealed class PendingFormRowColumnIndexAnchorVisual : SingleShapePartVisualBase
    {
        /// <summary>
        /// iconRect is set only in CreateGeometry, so Draw relies on the geometry having been built
        /// first.
        /// </summary>
        private Rect iconRect;

        public PendingFormRowColumnIndexAnchorVisual(SingleShapeVisualHost singleShapeVisualHost, double zoomValue,
            PendingFormAnchorModel pendingFormAnchorModel)
            : base(singleShapeVisualHost, zoomValue, null)
        {
            StandardPenBrush = Brushes.DimGray;
            StandardFillBrush = Brushes.WhiteSmoke;

            AnchorPointInStitches = pendingFormAnchorModel.AnchorPointInStitches;

            // The icon is always rendered at 16×16. When zoomed out, Draw scales it down into the
            // smaller iconRect.
            AnchorImage = ImageLibrary.LoadDrawingBrush("AnchorShapeElement16", true).CreateBitmap(16, 16, true);

            Refresh();
        }

        public BitmapSource AnchorImage
        {
            get;
        }

        public Point AnchorPointInStitches
        {
            get;
            set;
        }

        public override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            // The fill always comes from StandardFillBrush, whatever brush is passed in.
            base.Draw(drawingContext, this.StandardFillBrush, pen);

            drawingContext.DrawImage(this.AnchorImage, this.iconRect);
        }

        public override void InitScreenTip(ScreenTipWithErrorState screenTip)
        {
            screenTip.Header = TranslationManager.Translation["ShapeMarkVectorGks_RootPoint"].ToString();
            DrawingVisualToolTipHelper.InitScreenTipPendingFormAnchor(screenTip, AnchorPointInStitches);
        }

        internal override void CreateGeometry()
        {
            // A ZoomValue above 3 doubles the circle and the icon: radius 10 with a 16-unit icon,
            // instead of radius 5 with an 8-unit icon.
            var size = 5;
            var iconSize = 8;
            var iconOffset = 1;
            if (ZoomValue > 3)
            {
                size = 10;
                iconSize = 16;
                iconOffset = 2;
            }

            var ndAreaCellSize = VisualHostBase.NdAreaCellSize;
            var offsetToUiZero = AnchorPointInStitches.Multiply(ndAreaCellSize);
            // Adding the radius moves the centre down by one radius after the Y flip, so the
            // circle's top edge sits on the anchor's mapped Y.
            offsetToUiZero.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - offsetToUiZero.Y + size;
            var originShapeMarkGeometry = new EllipseGeometry { Center = offsetToUiZero, RadiusX = size, RadiusY = size };

            originShapeMarkGeometry.Freeze();
            Geometry = originShapeMarkGeometry;

            // Definition der Grafik
            this.iconRect = new Rect(originShapeMarkGeometry.Bounds.Location.Addition(iconOffset),
                new Size(iconSize, iconSize));
        }
    }
}
