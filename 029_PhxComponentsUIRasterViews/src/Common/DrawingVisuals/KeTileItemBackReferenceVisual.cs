/*
 * Draws a back-reference tile as its inherited TileRect with the given pen and fill. Over it goes
 * a yellow dashed border that moves with the shared base animation, plus the error border when the
 * base flags an error.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals;

public sealed class KeTileItemBackReferenceVisual : KeTileItemVisualBase
{
  public KeTileItemBackReferenceVisual(VisualHostBase drawingViewVisualHost, double zoomValue, KeTileItemModel keTileItemModel)
    : base(drawingViewVisualHost, zoomValue, keTileItemModel)
  {
    this.PenMarchingAnts = new Pen { Thickness = 1, Brush = new SolidColorBrush(System.Windows.Media.Colors.Yellow), DashStyle = new DashStyle(new[]{4.0}, 2) };
    // The animation starts here, once per visual, and not on changes of state.
    this.PenMarchingAnts.DashStyle.BeginAnimation(DashStyle.OffsetProperty, DrawingVisualBase.Animation);
    
    this.Refresh();
  }
  public Pen PenMarchingAnts { get; set; }

  public override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
  {
    drawingContext.DrawRectangle(fillBrush, pen, this.TileRect);
    drawingContext.DrawRectangle(null, PenMarchingAnts, this.TileRect);
    if (this.HasError)
    {
      drawingContext.DrawRectangle(Brushes.Transparent, this.ErrorPen, this.TileRect);
    }
  }
  /// <summary>
  /// Both restyle hooks are empty, so hover and selection leave fill and pen unchanged.
  /// </summary>
  internal override void RestyleVisualStateBasedFillBrush(ref Brush? fillBrush)
  {
  }

  internal override void RestyleVisualStateBasedPen(Pen pen)
  {
  }
}
