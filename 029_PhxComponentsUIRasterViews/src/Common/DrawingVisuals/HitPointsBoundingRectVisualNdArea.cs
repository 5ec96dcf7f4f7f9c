// ReSharper disable PossibleInvalidOperationException

using System.Windows;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals;

/// <summary>
/// Hit-points rectangle for the Nd area with a "width x height" label in cells, optionally followed
/// by the active line's screen text, kept inside the visible part of the host.
/// </summary>
public sealed class HitPointsBoundingRectVisualNdArea : HitPointsBoundingRectVisualBase
{
  public HitPointsBoundingRectVisualNdArea(VisualHostBase visualHostBase, double zoomValue, Rect currentBoundingRect) 
    : base(visualHostBase, zoomValue, currentBoundingRect)
  {
    InitiateDrawing();
  }

  protected override void UpdateInfoLabel()
  {
    // A default background rect makes Draw skip the label.
    if (IsHitPointBoundingRectInfoVisible == false)
    {
        this.InfoLabelBackgroundRect = default;
        return;
    }

    if (CurrentBoundingRect == Rect.Empty)
    {
      this.InfoLabelBackgroundRect = default;
      return;
    }

    // Resolved on every update, so the label follows whichever Nd drawing is active at that
    // moment.
    Phx.Components.ViewModelFactory.Drawing.IDrawingNdAreaBaseViewModel? currentDrawingNdAreaViewModel =Phx.DependencyInjectionFactory.GetInstance<IGlobalStatus>().CurrentActiveDrawingNdAreaViewModel;

    double width = CurrentBoundingRect.Width / this.VisualHostBase.NdAreaCellSize.Width;
    double height = CurrentBoundingRect.Height / this.VisualHostBase.NdAreaCellSize.Height;
    string labelInfo = $"{width} x {height}";//         "997 x 999999"

    if (currentDrawingNdAreaViewModel is Phx.Components.ViewModelFactory.Drawing.IDrawingNdAreaLineViewModel drawingNdAreaLineViewModel)
    {
      string textFromLine = drawingNdAreaLineViewModel.GetScreenInfoText();
      if (string.IsNullOrEmpty(textFromLine) == false)
      {
        labelInfo = labelInfo + "\n" + textFromLine;
      }
    }

    
    InfoLabelText = DrawingToolsHelper.CreateFormattedStandardText(labelInfo, Brushes.White, 12);

    // Gap and vertical space grow with large cells: a cell 30 wide gives a gap of 40 and a cell 12
    // wide a gap of 20, while a cell 12 high gives a vertical space of 30.
    double gapPixel = this.VisualHostBase.NdAreaCellSize.Width > 20 ? this.VisualHostBase.NdAreaCellSize.Width + 10 : 20;
    double ySpace = this.VisualHostBase.NdAreaCellSize.Height > 20 ? this.VisualHostBase.NdAreaCellSize.Height : 30;

    if (currentDrawingNdAreaViewModel.WorkingMode == WorkingModeKind.BottomUp)
    {
      // In bottom-up mode the label follows the mouse cell, with rows counted up from the host's
      // bottom edge, then shifts right by the gap and up by the vertical space.
      LabelOriginPoint = new Point(this.VisualHostBase.CurrentMousePositionInVirtualRowColumnIndex_Validated.X * this.VisualHostBase.NdAreaCellSize.Width, this.VisualHostBase.Height - (this.VisualHostBase.CurrentMousePositionInVirtualRowColumnIndex_Validated.Y * this.VisualHostBase.NdAreaCellSize.Height)).Addition(gapPixel, -ySpace);
    }
    else
    {
      LabelOriginPoint = CurrentBoundingRect.TopRight.Addition(20, 0);
    }

    double xRightMax = this.VisualHostBase.ViewportWidth + this.VisualHostBase.HorizontalOffset;
    double yTopMin = this.VisualHostBase.VerticalOffset;

    // Keeps the label inside the viewport: with width 800, horizontal offset 200, text 60 wide and
    // a gap of 20, any X beyond 920 is pulled back to 920.
    if (LabelOriginPoint.X > xRightMax - this.InfoLabelText.Width - gapPixel)
    {
      var x = xRightMax - this.InfoLabelText.Width - gapPixel;
      LabelOriginPoint = new Point(x, LabelOriginPoint.Y);
    }

    // Only the top is clamped, so a label below the viewport stays where it is.
    if (LabelOriginPoint.Y < yTopMin)
    {
      var y = yTopMin;
      LabelOriginPoint = new Point(LabelOriginPoint.X, y);
    }

    InfoLabelBackgroundRect =  new Rect(LabelOriginPoint.SubtractX(4), new Size(InfoLabelText.Width + 8, InfoLabelText.Height));
  }
}
