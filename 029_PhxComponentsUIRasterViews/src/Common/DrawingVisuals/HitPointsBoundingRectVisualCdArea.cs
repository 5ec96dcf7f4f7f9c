/*
 * Hit-points rectangle for the Cd area whose label shows only the height in cells, placed inside
 * the rectangle's top-right corner, with HitPointBoundingFillBrush set as the standard fill after
 * the base has drawn once.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Resources;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals;

public sealed class HitPointsBoundingRectVisualCdArea : HitPointsBoundingRectVisualBase
  {
    public HitPointsBoundingRectVisualCdArea(VisualHostBase visualHostBase, double zoomValue, Rect currentBoundingRect)
      : base(visualHostBase, zoomValue, currentBoundingRect)
    {
      StandardFillBrush = ColorResources.HitPointBoundingFillBrush;

      InitiateDrawing();
    }

    protected override void UpdateInfoLabel()
    {
      double height = CurrentBoundingRect.Height / this.VisualHostBase.NdAreaCellSize.Height;

      InfoLabelText = DrawingToolsHelper.CreateFormattedStandardText($"{height}", Brushes.White, 12);
      // The text ends 4 left of the right edge, so the background, which starts 4 further left and
      // is 8 wider than the text, ends exactly on that edge.
      LabelOriginPoint = CurrentBoundingRect.TopRight.SubtractX(InfoLabelText.Width + 4);
      InfoLabelBackgroundRect = new Rect(LabelOriginPoint.SubtractX(4), new Size(InfoLabelText.Width + 8, InfoLabelText.Height));
    }
  }
