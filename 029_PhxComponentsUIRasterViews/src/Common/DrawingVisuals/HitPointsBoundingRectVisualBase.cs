/*
 * Base for the hit-points rectangles. The rectangle is drawn with a fixed thin pen and a fill that
 * depends on state, and beside it sits a small black label giving its size in cells. Setting
 * CurrentBoundingRect or IsHitPointBoundingRectInfoVisible recomputes the label through the
 * overridable UpdateInfoLabel and redraws at once. Subclasses change only where the label goes and
 * what it says.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Phx.Components.Business;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.Common.Resources;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Extensions.UI;
using Controls = Phx.Components.UI.BasicControls.Controls;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals;

public abstract class HitPointsBoundingRectVisualBase : DrawingVisualBase, IMoveableItem
{
  private Rect currentBoundingRect;
  private bool isHitPointBoundingRectInfoVisible;

  protected HitPointsBoundingRectVisualBase(VisualHostBase visualHostBase, double zoomValue, Rect currentBoundingRect)
    : base(visualHostBase, zoomValue)
  {
    this.StandardFillBrush = ColorResources.Transparent;
    this.StandardPen = new Pen
    {
      Thickness = 1.0,
      Brush = ColorResources.HitPointBoundingStandardPen
    };

    // This setter calls the subclass's UpdateInfoLabel before the subclass constructor body runs,
    // so subclasses call InitiateDrawing again after setting their own fill. A rect equal to the
    // default rect returns early here and draws nothing.
    this.CurrentBoundingRect = currentBoundingRect;
  }

  public bool IsHitPointBoundingRectInfoVisible
  {
    get { return this.isHitPointBoundingRectInfoVisible; }
    set
    {
      // There is no equality check, so assigning the same value still rebuilds the label and
      // redraws.
      this.isHitPointBoundingRectInfoVisible = value;
      UpdateInfoLabel();
      InitiateDrawing();
    }
  }

  internal Rect CurrentBoundingRect
  {
    get { return this.currentBoundingRect; }
    set
    {
      if (this.currentBoundingRect == value)
        return;

      this.currentBoundingRect = value;
      UpdateInfoLabel();
      InitiateDrawing();
    }
  }

  public Pen ShadowPen { get; set; }
  protected Rect InfoLabelBackgroundRect { get; set; }
  protected FormattedText InfoLabelText { get; set; }
  protected Point LabelOriginPoint { get; set; }

  public override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
  {
    // Bounding
    drawingContext.DrawRectangle(fillBrush, StandardPen, CurrentBoundingRect);

    // Content
    if (CurrentBoundingRect != default && InfoLabelBackgroundRect != default)
    {
      drawingContext.DrawRectangle(ColorResources.PopupBackgroundBlack, null, InfoLabelBackgroundRect);
      drawingContext.DrawText(InfoLabelText, LabelOriginPoint);
    }
  }

  public override void InitScreenTip(BasicControls.Controls.ScreenTipWithErrorState screenTip)
  {
    screenTip.Header = "HitPoints Bounding Rect";

    var sb = new System.Text.StringBuilder();
    sb.AppendLine($"{CurrentBoundingRect}");
    screenTip.Description = sb.ToString();
  }

  protected virtual void UpdateInfoLabel()
  {
    // Sizes are shown in cells: a rectangle 120 wide on cells 12 wide reads 10.
    double width = CurrentBoundingRect.Width / this.VisualHostBase.NdAreaCellSize.Width;
    double height = CurrentBoundingRect.Height / this.VisualHostBase.NdAreaCellSize.Height;

    InfoLabelText = DrawingToolsHelper.CreateFormattedStandardText($"{width} x {height}", Brushes.White, 12);
    // The label starts 8 right of and 4 above the top-right corner. The background begins 4 left
    // of the text and is 8 wider than it, leaving 4 of padding on each side.
    LabelOriginPoint = CurrentBoundingRect.TopRight.Addition(8, -4);
    InfoLabelBackgroundRect = new Rect(LabelOriginPoint.SubtractX(4), new Size(InfoLabelText.Width + 8, InfoLabelText.Height));
  }

  internal override void RestyleVisualStateBasedFillBrush(ref Brush? fillBrush)
  {
    base.RestyleVisualStateBasedFillBrush(ref fillBrush);

    if (fillBrush == null)
      return;

    // Mouse-over overrides whatever the base chose, including the white fill for mouse-over with
    // selection.
    if (DrawingVisualState.IsMouseOver)
    {
      fillBrush = ColorResources.HitPointBoundingRectMouseOverFill;
    }
  }

  #region IMoveableItem

    public void MoveAbsoluteTo(Point newPosition)
    {
    }

    public FixedDirectionType MovingFixedDirectionType { get; set; }

    public bool IsMovingFixed => false;

    #endregion
}
