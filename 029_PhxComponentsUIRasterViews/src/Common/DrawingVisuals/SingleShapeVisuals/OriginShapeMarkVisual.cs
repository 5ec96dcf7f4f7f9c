/*
 * Draws the root mark of a shape as a filled aqua circle at the mark's stitch position. The
 * constructor stores the model and the position after InvertY, then calls Refresh. CreateGeometry
 * maps the position to panel coordinates with the host's cell size, pending-form anchor and
 * execution-area height, and picks a radius based on the zoom. The stacking order comes from the
 * model, hover state is passed on to the mark's table-item view model, and the screen tip gets a
 * translated header before a helper fills the rest.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Phx;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.Common.Resources;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Extensions.UI;
using Phx.Translation;
using System.Windows;

using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals
{
    public sealed class OriginShapeMarkVisual : SingleShapePartVisualBase, IZIndexed
    {
        public OriginShapeMarkVisual(SingleShapeVisualHost singleShapeVisualHost, double zoomValue, OriginShapeMarkModel originShapeMarkModel)
            : base(singleShapeVisualHost, zoomValue, originShapeMarkModel)
        {
            StandardPenBrush = Brushes.DimGray;
            StandardFillBrush = Brushes.Aqua;

            OriginShapeMarkModel = originShapeMarkModel;

            UiPointInStitches = originShapeMarkModel.AbsolutePositionInStitches.InvertY();

            Refresh();
        }

        public OriginShapeMarkModel OriginShapeMarkModel
        {
            get;
        }

        /// <summary>
        /// The visual keeps its own position in InvertY form, which CreateGeometry reads. It is not
        /// moveable, so only a new geometry build picks up a changed value.
        /// </summary>
        public Point UiPointInStitches
        {
            get;
            set;
        }

        public int ZIndex
        {
            get { return OriginShapeMarkModel.ZIndex; }
        }

        public override void InitScreenTip(ScreenTipWithErrorState screenTip)
        {
            // The header text comes from the translation table by key. The helper call below then
            // fills in the details of the mark.
            screenTip.Header = false /* OriginShapeMarkModel.ShapeElementDataViewModel.ShapeElementType == ShapeElementType.Standard (other version) */
                ? TranslationManager.Translation["ShapeMarkVectorGks_RootPoint"].ToString()
                : TranslationManager.Translation["ShapeMarkVectorGks_RootPoint_AdditionalShapeElement"].ToString();

            DrawingVisualToolTipHelper.InitScreenTipOfShapeMarkPoint(screenTip, OriginShapeMarkModel);
        }

        internal override void CreateGeometry()
        {
            var ndAreaCellSize = VisualHostBase.NdAreaCellSize;
            var offsetToUiZero = SingleShapeVisualHost.PendingFormAnchorPoint.Multiply(ndAreaCellSize);
            offsetToUiZero.Y = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - offsetToUiZero.Y;

            // These values are radii, so the circle's diameter is twice as large. A ZoomValue
            // below 4 gives radius 4, below 9 gives 6, and anything higher gives 10.
            var dimension = 10;
            if (ZoomValue < 4)
            {
                dimension = 4;
            }
            else if (ZoomValue < 9)
            {
                dimension = 6;
            }

            // The centre uses the same mapping as the other shape parts: scale by the cell size,
            // then add the anchor offset whose Y is flipped against the panel height.
            var originShapeMarkGeometry = new EllipseGeometry
            {
                Center = UiPointInStitches.Multiply(ndAreaCellSize).Addition(offsetToUiZero),
                RadiusX = dimension,
                RadiusY = dimension
            };

            originShapeMarkGeometry.Freeze();
            Geometry = originShapeMarkGeometry;
        }

        public override void DrawingVisualStateOnDrawingStateChanged(object sender, DrawingVisualStateKind drawingVisualStateKind)
        {
            base.DrawingVisualStateOnDrawingStateChanged(sender, drawingVisualStateKind);

            if (sender is DrawingVisualState drawingVisualState && drawingVisualStateKind == DrawingVisualStateKind.MouseOver)
            {
                OriginShapeMarkModel.TableItemShapeMarkViewModel.SetHighlightMouseOver(drawingVisualState.IsMouseOver);
            }
        }
    }
}
