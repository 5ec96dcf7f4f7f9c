using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.KwProperties;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.CdAreaDrawingTools
{
  /// <summary>
  /// The click-move tool of the Kw views that snaps to the matching Kw layer row when layer
  /// information is present.
  /// </summary>
  public class DrawingToolCdAreaClickMoveKw : DrawingToolCdAreaClickMove
  {
    public DrawingToolCdAreaClickMoveKw(DrawingViewViewModelBase drawingViewViewModelBase, DrawingKwPropertiesViewModel drawingKwPropertiesViewModel)
      : base(drawingViewViewModelBase)
    {
      this.DrawingKwPropertiesViewModel = drawingKwPropertiesViewModel;
    }

    public DrawingKwPropertiesViewModel DrawingKwPropertiesViewModel { get; set; }

    /// <summary>
    /// Without Kw layer information for the first position, the plain mouse row is used.
    /// </summary>
    protected override PositionOfCdArea GetActionedDrawingPositionOfCdArea()
    {
      if (this.DrawingKwPropertiesViewModel.HasKwLayerInfoOfFirstPositionOfDrawingElement)
      {
        var virtualY = this.DrawingKwPropertiesViewModel.MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_Validated.Y;
        return this.CreateActionedDrawingPositionOfCdAreaByVirtualRowIndex(virtualY);
      }

      return base.GetActionedDrawingPositionOfCdArea();
    }
  }
}
