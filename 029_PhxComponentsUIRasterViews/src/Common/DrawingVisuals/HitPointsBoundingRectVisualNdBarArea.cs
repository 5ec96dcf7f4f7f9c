/*
 * Hit-points rectangle for the Nd bar area whose label shows only the width in cells, drawn on
 * HitPointBoundingFillBrush as the standard fill.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Resources;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals;

public sealed class HitPointsBoundingRectVisualNdBarArea : HitPointsBoundingRectVisualBase
  {
    public HitPointsBoundingRectVisualNdBarArea(VisualHostBase visualHostBase, double zoomValue, Rect currentBoundingRect)
      : base(visualHostBase, zoomValue, currentBoundingRect)
    {
      StandardFillBrush = ColorResources.HitPointBoundingFillBrush;

      InitiateDrawing();
    }

    protected override void UpdateInfoLabel()
    {
      double width = CurrentBoundingRect.Width / this.VisualHostBase.NdAreaCellSize.Width;

      InfoLabelText = DrawingToolsHelper.CreateFormattedStandardText($"{width}", Brushes.White, 12);
      // The label sits 8 right of the top-right corner at the rectangle's top edge, not raised
      // like the base label.
      LabelOriginPoint = CurrentBoundingRect.TopRight.AdditionX(8);
      InfoLabelBackgroundRect = new Rect(LabelOriginPoint.SubtractX(4), new Size(InfoLabelText.Width + 8, InfoLabelText.Height));
    }
  }
