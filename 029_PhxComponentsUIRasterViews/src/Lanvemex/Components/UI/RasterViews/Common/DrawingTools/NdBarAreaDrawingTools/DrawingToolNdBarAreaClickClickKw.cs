/*
 * Click-click needle-bar tool that can snap the column to a Kw layer. When the Kw properties hold
 * layer info for the element's first position, the column comes from the matching Kw layer
 * position for the mouse. Otherwise it comes from the mouse column, as in the base.
 */
using Phx.Components.Common;
using Phx.Components.Common.Logging;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.KwProperties;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdBarAreaDrawingTools
{
  public class DrawingToolNdBarAreaClickClickKw : DrawingToolNdBarAreaClickClick
  {
    public DrawingToolNdBarAreaClickClickKw(DrawingViewViewModelBase drawingViewViewModelBase, DrawingKwPropertiesViewModel drawingKwPropertiesViewModel)
      : base(drawingViewViewModelBase)
    {
      this.DrawingKwPropertiesViewModel = drawingKwPropertiesViewModel;
    }

    public DrawingKwPropertiesViewModel DrawingKwPropertiesViewModel { get; set; }

    protected override PositionOfNdBarArea GetActionedDrawingPositionOfNdBarArea()
    {

      // Read without a null check, so the Kw properties view model must be set before any mouse
      // action.
      if (this.DrawingKwPropertiesViewModel.HasKwLayerInfoOfFirstPositionOfDrawingElement)
      {
        var virtualX = this.DrawingKwPropertiesViewModel.MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_Validated.X;
        return this.CreateActionedDrawingPositionOfNdBarAreaByVirtualColumnIndex(virtualX);
      }

      return base.GetActionedDrawingPositionOfNdBarArea();
    }
  }
}
