/*
 * Click-move needle-bar tool whose start, move and end columns come from the matching Kw layer
 * position when the Kw properties have layer info for the element's first position. Otherwise the
 * columns come from the mouse.
 */
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.KwProperties;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.RasterImageVisuals;
using Phx.Components.Native.Drawing;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdBarAreaDrawingTools
{
  public class DrawingToolNdBarAreaClickMoveKw : DrawingToolNdBarAreaClickMove
  {
    public DrawingToolNdBarAreaClickMoveKw(DrawingViewViewModelBase drawingViewViewModelBase, DrawingKwPropertiesViewModel drawingKwPropertiesViewModel)
      : base(drawingViewViewModelBase)
    {
      this.DrawingKwPropertiesViewModel = drawingKwPropertiesViewModel;
    }

    public DrawingKwPropertiesViewModel DrawingKwPropertiesViewModel { get; set; }

    protected override PositionOfNdBarArea GetActionedDrawingPositionOfNdBarArea()
    {
        // Read without a null check, so the Kw properties view model passed to the constructor
        // must be set before any mouse action.
        if (this.DrawingKwPropertiesViewModel.HasKwLayerInfoOfFirstPositionOfDrawingElement)
        {
          var virtualX = this.DrawingKwPropertiesViewModel.MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_Validated.X;
          return this.CreateActionedDrawingPositionOfNdBarAreaByVirtualColumnIndex(virtualX);
        }

      return base.GetActionedDrawingPositionOfNdBarArea();
    }
  }
}
