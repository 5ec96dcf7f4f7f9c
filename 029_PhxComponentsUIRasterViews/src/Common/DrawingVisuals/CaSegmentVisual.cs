/*
 * Draws one segment as a column band of full height. The model's start position and column count
 * are scaled by the host's cell width into a rectangle as tall as the host's execution area, and
 * that rectangle is drawn with the fill and pen from the base drawing cycle. The geometry is
 * rebuilt by Refresh, which the constructor calls once the model is stored, and later through the
 * base class on zoom changes. Hover and selection do not change the look, because both restyle
 * hooks are empty.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Controls = Phx.Components.UI.BasicControls.Controls;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals;

public sealed class CaSegmentVisual : DrawingVisualBase
{
  public CaSegmentVisual(VisualHostBase drawingViewVisualHost, double zoomValue, CaSegmentModel caSegmentModel) : base(drawingViewVisualHost, zoomValue)
  {
    StandardFillBrush = Brushes.Transparent;
    this.CaSegmentModel = caSegmentModel;

    if (false /* CaSegmentModel.CaSegment.CaSegmentKind == CaSegmentKind.Error (other version) */)
    {
      this.HasError = true;
      this.ErrorPen = new Pen(Brushes.Red, 2) { DashStyle = new DashStyle { Dashes = [3, 2] } };
      this.PenDefaultThickness = 1.0;
      this.StandardPenBrush = Brushes.White;
    }

    // Runs last because CreateGeometry reads CaSegmentModel, and the base constructor draws
    // nothing by itself.
    this.Refresh();
  }

  public CaSegmentModel CaSegmentModel { get; }

  public Rect SegmentRect { get; set; }

  private Pen ErrorPen { get; }
  private bool HasError { get; }

  public override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
  {
    drawingContext.DrawRectangle(fillBrush, pen, this.SegmentRect);
    if (HasError)
    {
      drawingContext.DrawRectangle(Brushes.Transparent, this.ErrorPen, this.SegmentRect);
    }
  }

  public override void InitScreenTip(BasicControls.Controls.ScreenTipWithErrorState screenTip)
  {
    screenTip.Header = $"Segment#  {CaSegmentModel.CaSegment.Number}";
    screenTip.Description = $"SegmentKind:{CaSegmentModel.CaSegment.CaSegmentKind} \nStart: {CaSegmentModel.CaSegment.StartPosition} \nColumnCount: {CaSegmentModel.CaSegment.Count} \n{SegmentRect}";
  }

  internal override void CreateGeometry()
  {
    // A zero cell size means the host has no layout yet, so the old SegmentRect is kept and drawn
    // as is.
    if (VisualHostBase.NdAreaCellSize == default)
      return;

    this.SegmentRect = CreateSegmentRect(VisualHostBase.NdAreaCellSize);
  }

  /// <summary>
  /// Left empty, so the fill is never swapped for the mouse-over or selection brush of the base
  /// class.
  /// </summary>
  internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
  {
  }

  internal override void RestyleVisualStateBasedPen(Pen pen)
  {
  }

  private Rect CreateSegmentRect(Size ndAreaCellSize)
  {
    if (HasError)
    {
      return new Rect(CaSegmentModel.CaSegment.StartPosition * ndAreaCellSize.Width + 1, 0,
        CaSegmentModel.CaSegment.Count * ndAreaCellSize.Width - 1,
        this.VisualHostBase.VirtualPanelSizeOfExecutionArea.Height);
    }

    // Example: StartPosition 3, Count 4 and a cell width of 10 give a rectangle that starts at x
    // 30, y 0 and is 40 wide.
    return new Rect(CaSegmentModel.CaSegment.StartPosition * ndAreaCellSize.Width, 0,
      CaSegmentModel.CaSegment.Count * ndAreaCellSize.Width, this.VisualHostBase.VirtualPanelSizeOfExecutionArea.Height);
  }
}
