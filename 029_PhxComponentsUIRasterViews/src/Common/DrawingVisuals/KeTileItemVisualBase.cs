/*
 * Base visual for a ke-tile: it turns the model's start and end cell positions into a rectangle in
 * panel pixels and outlines it. CreateGeometry needs a non-default NdAreaCellSize and a KeTileItem
 * before it calls CreateTileItemRect. Draw strokes TileRect without a fill, and InitScreenTip
 * fills the tooltip from the same KeTileItem. Cell rows count upward from the bottom of the panel,
 * so Y is flipped against VirtualPanelSizeOfExecutionArea.Height. The restyle hooks are empty, so
 * visual state changes neither the pen nor the fill.
 */
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals
{
    public abstract class KeTileItemVisualBase : DrawingVisualBase
    {
        protected KeTileItemVisualBase (VisualHostBase drawingViewVisualHost,
                                          double zoomValue,
                                          KeTileItemModel keTileItemItemModel) : base (drawingViewVisualHost, zoomValue)
        {
            StandardPenBrush = Brushes.DarkSlateGray;
            StandardFillBrush = Brushes.Transparent;

            KeTileItemModel = keTileItemItemModel;
        }
        public KeTileItemModel KeTileItemModel { get; }
        public Rect TileRect { get; set; }

        protected Pen ErrorPen { get; }
        protected bool HasError { get; }


        public override void Draw (DrawingContext drawingContext, Brush fillBrush, Pen pen)
        {
            drawingContext.DrawRectangle(null, pen, TileRect);

            if (HasError == true)
            {
                drawingContext.DrawRectangle(Brushes.Transparent, ErrorPen, TileRect);
            }
        }
        public override void InitScreenTip (ScreenTipWithErrorState screenTip)
        {
            if (KeTileItemModel.KeTileItem != null)
            {
                screenTip.Header = $"KeTile#  {KeTileItemModel.KeTileItem.Number}";
                screenTip.Description = $"StartPositionId: {KeTileItemModel.KeTileItem.StartPositionId} " +
                                        $"\nEndPosition: {KeTileItemModel.KeTileItem.EndPositionId}" +
                                        $"\n{TileRect}";
            }
        }
        internal override void CreateGeometry ()
        {
            // With no cell size yet, geometry is skipped and TileRect keeps its previous value.
            if (VisualHostBase.NdAreaCellSize == default)
            {
                return;
            }

            if (KeTileItemModel.KeTileItem != null)
            {
                TileRect = CreateTileItemRect(KeTileItemModel, VisualHostBase.NdAreaCellSize);
            }
        }
        internal override void RestyleVisualStateBasedFillBrush (ref Brush fillBrush)
        {
            
        }
        internal override void RestyleVisualStateBasedPen (Pen pen)
        {
            
        }

        private Rect CreateTileItemRect (KeTileItemModel keTileItemModel, Size ndAreaCellSize)
        {
            if (keTileItemModel.EndPosition.HasValue)
            {
                if (keTileItemModel.StartPosition.HasValue)
                {

                    // Example with panel height 100, cells 10x10, Start (2,3) and End (4,5): top =
                    // 100 - 6*10 + 2 = 42, height = 3*10 - 2 = 28, left = 20 and width = 5*10 - 20
                    // = 30. The rect covers columns 2 to 4 and rows 3 to 5, with a 2 pixel gap at
                    // the top.
                    double top = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height - (keTileItemModel.EndPosition.Value.Y + 1) * ndAreaCellSize.Height + 2;
                    double height = (keTileItemModel.EndPosition.Value.Y - keTileItemModel.StartPosition.Value.Y + 1) * ndAreaCellSize.Height - 2;

                    double left = keTileItemModel.StartPosition.Value.X * ndAreaCellSize.Width;
                    double width = (keTileItemModel.EndPosition.Value.X + 1) * ndAreaCellSize.Width - left;

                    // A negative edge yields an empty default Rect instead of a flipped one, e.g.
                    // when End.Y lies above the panel or End comes before Start.
                    if (top < 0 || height < 0 || left < 0 || width < 0)
                    {
                        return default;
                    }

                    return new Rect(left, top, width, height);
                }
            }
            
            return default;
        }
    }
}
