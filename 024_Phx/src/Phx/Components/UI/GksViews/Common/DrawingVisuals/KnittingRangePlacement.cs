/*
 * Draws one knitting range placement on a shape view. It shows a fill over the part of the shape
 * body inside the range's vertical span, and a narrow control bar left of the shape with a
 * numbered label above it. On hover or selection it also draws a line from the bar to the assigned
 * grading point. The constructor builds everything once in a fixed order: height, top edge, bar,
 * body fill, then label box and text, and only then starts drawing. The base-class restyle
 * overrides react to hover, selection and inactive states, and the show mode picks which
 * view-model brushes fill the body and the bar.
 */
using System.Windows.Media;

using Phx.Components.Business.GradingPoints;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.UI.UserControls.ShapeShared.Helpers;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Extensions;
using Phx.Extensions.Base;
using Phx.Extensions.UI;
using System.Windows;


namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

internal sealed class KnittingRangePlacement
  : DrawingVisualSelectable, IZIndexed
{
  //
  // Drawing Features
  private readonly double inactiveOpacity = 0.5;

  /// <summary>
  /// The hover and selected values are applied to cloned brushes, while the standard and inactive
  /// values set the whole visual's Opacity.
  /// </summary>
  private readonly double mouseOverOpacity = 0.9;
  private readonly double selectedOpacity = 1;
  private readonly double standardOpacity = 0.8;
  /// <summary>
  /// Vertical extent of the range in cm or stitches; a fixed 3 when the data reports a
  /// negative-height error, which still gives the bar and label a drawable size.
  /// </summary>
  private readonly double totalHeight;
  /// <summary>
  /// Top edge shared by the body rectangle and the control bar, in inverted Y; see CalcStartPos.
  /// </summary>
  private readonly double yStartPos;
  private KnittingRangeShowMode knittingRangeShowMode;

  internal KnittingRangePlacement(
    double zoomValue, 
    double zoomRescalingFactor,
    Point visualOffsetOfDrawingVisuals,
    int rotationAngle,
    KnittingRangePlacementViewModel knittingRangePlacementViewModel,
    IEnumerable<MainShapeLineViewModel> mainShapeLineViewModelsOfBody)
    : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, knittingRangePlacementViewModel)
  {
    KnittingRangePlacementViewModel = knittingRangePlacementViewModel;
    // Assigning through the property runs its setter, which returns early when the mode equals the
    // field's default value, so InitFillingBrushes is also called directly below to make sure
    // brushes are set.
    KnittingRangeShowMode = knittingRangePlacementViewModel.GksSingleShapeViewModel.GksViewViewModelBase.ShapeViewOptionViewModel.KnittingRangeShowMode;
    MouseOverSelectedThickness = 3;
    StandardPenBrush = ColorResource.StandardBlack;
    Opacity = standardOpacity;
    AssignedGradingPoint = knittingRangePlacementViewModel.AssignedGradingPoint;
    InitFillingBrushes();
    totalHeight = KnittingRangePlacementViewModel.KnittingRangePlacementDataViewModel.IsHeightNegativeError
      ? 3
      : KnittingRangePlacementViewModel.HeightInCmOrStitches;
    // totalHeight must already be set because CalcStartPos subtracts it, and CreateControlBarRect
    // then uses both values.
    yStartPos = CalcStartPos();
    CreateControlBarRect();
    
    // With a negative-height error Geometry is left unset and only the bar and label get built.
    if (!KnittingRangePlacementDataViewModel.IsHeightNegativeError)
    {
      Geometry = CreateCombinedGeometry(mainShapeLineViewModelsOfBody.ToList());
    }

    // Both label steps read ControlBarRect, so they must run after CreateControlBarRect.
    CreateLabelRect();
    CreateLabelText();
    // The body's visual brush is anchored at the top when the bar's top lies above this inverted
    // minimum shape-line Y, and at the bottom otherwise.
    var minPointY = knittingRangePlacementViewModel.GksSingleShapeViewModel.MinShapeLinePointPositionInCm.Y.Invert();
    if (ControlBarRect.Top < minPointY)
    {
      if (StandardFillBrush is VisualBrush visualBrush1)
      {
        visualBrush1.AlignmentY = AlignmentY.Top;
      }
    }
    else
    {
      if (StandardFillBrush is VisualBrush visualBrush2)
      {
        visualBrush2.AlignmentY = AlignmentY.Bottom;
      }
    }
    InitiateDrawing();
  }

  internal IGksGradingPoint AssignedGradingPoint { get; }

  internal Brush ControlBarFillBrush { get; set; }

  private Rect ControlBarRect { get; set; }

  public FormattedText FormattedLabelText { get; set; }

  internal bool IsBelow => KnittingRangePlacementViewModel.IsBelow;

  internal IKnittingRangePlacementDataViewModel KnittingRangePlacementDataViewModel => KnittingRangePlacementViewModel.KnittingRangePlacementDataViewModel;

  internal KnittingRangePlacementViewModel KnittingRangePlacementViewModel
  {
    get;
  }

  /// <summary>
  /// Changing the mode swaps the body and bar brushes and redraws; assigning the current mode again
  /// does nothing.
  /// </summary>
  internal KnittingRangeShowMode KnittingRangeShowMode
  {
    get => knittingRangeShowMode;
    set
    {
      if (knittingRangeShowMode == value)
      {
        return;
      }

      knittingRangeShowMode = value;
      InitFillingBrushes();
      InitiateDrawing();
    }
  }

  public Rect LabelRect { get; set; }

  private Point LabelTextPos
  {
    get; set;
  }

  /// <summary>
  /// Stored on the data view model. CreateControlBarRect sorts placements by it to pick the bar's
  /// column, but only at construction, so a later change does not move an existing visual's bar.
  /// </summary>
  public int ZIndex
  {
    get => KnittingRangePlacementDataViewModel.ZIndex;
    set => KnittingRangePlacementDataViewModel.ZIndex = value;
  }

  /// <summary>
  /// Only mouse-over changes are forwarded, passing the current IsMouseOver so the range view model
  /// gets true on enter and false on leave.
  /// </summary>
  public override void DrawingVisualState_DrawingStateChanged(object sender, DrawingVisualStateKind drawingVisualStateKind)
  {
    base.DrawingVisualState_DrawingStateChanged(sender, drawingVisualStateKind);
    if (sender is not DrawingVisualState dvs)
    {
      return;
    }

    if (drawingVisualStateKind != DrawingVisualStateKind.MouseOver)
    {
      return;
    }

    KnittingRangePlacementDataViewModel.KnittingRangeViewModel.SetHighlightMouseOver(dvs.IsMouseOver);
  }

  /// <summary>
  /// Spans the shape's full width from its minimum to maximum shape-line X, starting at yStartPos
  /// with height totalHeight; the frozen result is intersected with the body in
  /// CreateCombinedGeometry.
  /// </summary>
  internal RectangleGeometry CreateKnittingRangeRectangleGeometry(
    IEnumerable<MainShapeLineViewModel> mainLinesOfBody,
    KnittingRangePlacementViewModel knittingRangePlacementViewModel)
  {
    var startPointOfLAxisPos = knittingRangePlacementViewModel.GksSingleShapeViewModel.MinShapeLinePointPositionInCm.X;
    var endPointOfLAxisPos = knittingRangePlacementViewModel.GksSingleShapeViewModel.MaxShapeLinePointPositionInCm.X;

    var upperPoint = new Point(startPointOfLAxisPos, yStartPos);
    var size = new Size(endPointOfLAxisPos - startPointOfLAxisPos, totalHeight);

    var g = new RectangleGeometry(new Rect(upperPoint, size));
    g.Freeze();
    return g;
  }

  /// <summary>
  /// The base draws the body fill first, so the bar, label and connector line are painted over it.
  /// </summary>
  internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
  {
    base.Draw(drawingContext, fillBrush, pen);
    if (DrawingVisualState.IsMouseOver)
    {
      // Cloned so that raising the opacity to 0.9 does not alter the view model's bar brush.
      fillBrush = ControlBarFillBrush.Clone();
      fillBrush.Opacity = mouseOverOpacity;
    }
    else
    {
      fillBrush = ControlBarFillBrush;
    }

    drawingContext.DrawRectangle(fillBrush, pen, ControlBarRect);
    drawingContext.DrawRectangle(KnittingRangePlacementDataViewModel.KnittingRangeViewModel.ItemColor.Brush, pen, LabelRect);
    drawingContext.DrawText(FormattedLabelText, LabelTextPos);

    if (DrawingVisualState.IsMouseOver || DrawingVisualState.IsSelected)
    {
      // The connector starts at the bar's top-right corner when IsBelow is true and at its
      // bottom-right corner otherwise, and ends at the grading point with its Y inverted to match
      // the drawing.
      var startPoint = IsBelow
        ? ControlBarRect.TopRight
        : ControlBarRect.BottomRight;
      var uiLinePen = pen.Clone();
      // Dividing by zoom keeps the on-screen width fixed: at zoom 2 a thickness of 3 becomes 1.5
      // drawing units, which renders as 3 pixels.
      uiLinePen.Thickness = MouseOverSelectedThickness / ZoomValue;
      drawingContext.DrawLine(uiLinePen, startPoint, AssignedGradingPoint.AbsolutePositionInCmOrStitches.InvertY());
    }
  }

  internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
  {
    ToolTipHelper.InitScreenTipOfKnittingRangePlacement(screenTip, SingleShapePartViewModelBase as KnittingRangePlacementViewModel);
  }

  /// <summary>
  /// Checks run in priority order: hover beats selection, which beats inactive. Hover and selection
  /// change only a cloned brush's opacity and leave the visual's Opacity as it was. Inactive keeps
  /// the standard brush and dims the whole visual to 0.5, and the plain state restores 0.8.
  /// </summary>
  internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
  {
    base.RestyleVisualStateBasedFillBrush(ref fillBrush);
    if (DrawingVisualState.IsMouseOver)
    {
      fillBrush = StandardFillBrush.Clone();
      fillBrush.Opacity = mouseOverOpacity;
      return;
    }

    if (DrawingVisualState.IsSelected)
    {
      fillBrush = StandardFillBrush.Clone();
      fillBrush.Opacity = selectedOpacity;
      return;
    }

    if (DrawingVisualState.IsInactive)
    {
      fillBrush = StandardFillBrush;
      Opacity = inactiveOpacity;
      return;
    }

    Opacity = standardOpacity;
  }

  internal override void RestyleVisualStateBasedPen(Pen pen)
  {
    base.RestyleVisualStateBasedPen(pen);
    // Selection takes precedence, so a selected placement keeps the selected colour even while
    // hovered; any other state leaves the pen as the base styled it.
    if (DrawingVisualState.IsMouseOver && !DrawingVisualState.IsSelected)
    {
      pen.Brush = ColorResource.StandardMouseOver;
      pen.Thickness = MouseOverSelectedThickness / ZoomValue;
    }
    else if (DrawingVisualState.IsSelected)
    {
      pen.Brush = ColorResource.SelectedAlternative;
      pen.Thickness = MouseOverSelectedThickness / ZoomValue;
    }
  }

  /// <summary>
  /// Returns the top edge: the placement's inverted Y position minus the height, read in stitches
  /// or cm to match the view's unit. An inverted position of -10 and a height of 4 give a top of
  /// -14, so the rectangle covers -14 to -10.
  /// </summary>
  private double CalcStartPos()
  {
    if (!SingleShapePartViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit)
    {
      return KnittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel.YPositionInCm.Invert() - totalHeight;
    }

    return KnittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel.YPositionInStitches.Invert() - totalHeight;
  }

  private Geometry CreateCombinedGeometry(IList<MainShapeLineViewModel> bodyMainLines)
  {
    var knittingRangeRectangleGeometry = CreateKnittingRangeRectangleGeometry(bodyMainLines, KnittingRangePlacementViewModel);
    var knittingRangePlacementViewModelBodyGeometry = KnittingRangePlacementViewModel.GksSingleShapeViewModel.BodyGeometry;
    // Intersecting with the shape body limits the fill to the body's outline within the range's
    // vertical span.
    var combinedGeometry = new CombinedGeometry(GeometryCombineMode.Intersect, knittingRangePlacementViewModelBodyGeometry, knittingRangeRectangleGeometry);
    combinedGeometry.Freeze();

    RectangleGeometry bottomRectangle = null;
    RectangleGeometry topRectangle = null;
    const double distance = 1;
    // When the range is taller than the body, the parts sticking out above or below become extra
    // rectangles reaching from the bar to 1 unit left of the body's left edge.
    if (knittingRangeRectangleGeometry.Bounds.Height > knittingRangePlacementViewModelBodyGeometry.Bounds.Height)
    {
      if (knittingRangeRectangleGeometry.Bounds.Bottom > knittingRangePlacementViewModelBodyGeometry.Bounds.Bottom)
      {
        // A range bottom at 25 and a body bottom at 20 give an overhang height of 5.
        var bottomHeight = knittingRangeRectangleGeometry.Bounds.Bottom - knittingRangePlacementViewModelBodyGeometry.Bounds.Bottom;
        // The second point's Y lies bottomHeight, the overhang's height, above the bar's bottom;
        // Rect spans the bar corner and this point.
        bottomRectangle = new RectangleGeometry(new Rect(ControlBarRect.BottomLeft, new Point(
          knittingRangePlacementViewModelBodyGeometry.Bounds.BottomLeft.X - distance, ControlBarRect.Bottom - bottomHeight)));
      }

      if (knittingRangeRectangleGeometry.Bounds.Top < knittingRangePlacementViewModelBodyGeometry.Bounds.Top)
      {
        topRectangle = new RectangleGeometry(new Rect(ControlBarRect.TopLeft,
          new Point(knittingRangePlacementViewModelBodyGeometry.Bounds.TopLeft.X - distance, knittingRangeRectangleGeometry.Bounds.TopLeft.Y)));
      }
    }

    // With EvenOdd fill, any area where the children overlap is left unfilled.
    var geometryGroup = new GeometryGroup
    {
      FillRule = FillRule.EvenOdd
    };
    geometryGroup.Children.Add(combinedGeometry);
    if (bottomRectangle is not null)
    {
      geometryGroup.Children.Add(bottomRectangle);
    }

    if (topRectangle is not null)
    {
      geometryGroup.Children.Add(topRectangle);
    }

    return geometryGroup;
  }

  private void CreateControlBarRect()
  {
    if (KnittingRangePlacementViewModel is null)
    {
      return;
    }

    // The bar's column is this placement's position among the shape's placements sorted by ZIndex;
    // IndexOf yields -1 if it is not in that list.
    var i = KnittingRangePlacementViewModel.GksSingleShapeViewModel.KnittingRangePlacementViewModels.OrderBy(d => d.KnittingRangePlacementDataViewModel.ZIndex).ToList().IndexOf(KnittingRangePlacementViewModel);

    // Bars start two bar widths left of the shape's minimum X, and each higher index moves one
    // width further left. With width W and minimum X 0, index 0 starts at -2W and index 2 at -4W.
    var xStartPos = KnittingRangePlacementViewModel.GksSingleShapeViewModel.MinShapeLinePointPositionInCm.X - 2 * UserControls.ShapeShared.Helpers.GeometryHelpers.KnittingRangeControlBarWidth;
    xStartPos -= i * UserControls.ShapeShared.Helpers.GeometryHelpers.KnittingRangeControlBarWidth;

    var upperPoint = new Point(xStartPos, yStartPos);
    var size = new Size(UserControls.ShapeShared.Helpers.GeometryHelpers.KnittingRangeControlBarWidth, totalHeight);
    ControlBarRect = new Rect(upperPoint, size);
  }

  private void CreateLabelRect()
  {
    // The label box has the bar's width and sits directly above it, its bottom on the bar's top
    // edge.
    LabelRect = new Rect(ControlBarRect.TopLeft.SubtractY(UserControls.ShapeShared.Helpers.GeometryHelpers.KnittingRangeControlBarLabelHeight),
      new Size(UserControls.ShapeShared.Helpers.GeometryHelpers.KnittingRangeControlBarWidth, UserControls.ShapeShared.Helpers.GeometryHelpers.KnittingRangeControlBarLabelHeight));
  }

  private void CreateLabelText()
  {
    // The label shows the range key divided by 100, set at font size 2 in drawing units.
    FormattedLabelText = new FormattedText(
      (KnittingRangePlacementDataViewModel.KnittingRangeViewModel.Key.Key / 100).ToString(),
      System.Globalization.CultureInfo.CurrentCulture,
      FlowDirection.LeftToRight,
      new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
      2,
      KnittingRangePlacementDataViewModel.KnittingRangeViewModel.ItemColor.Color.GetBrush(),
      VisualHelperClass.PixelsPerDip);
    // Centres the text over the bar, with its bottom touching the bar's top. A bar width of 1 and
    // a text width of 0.6 give an offset of 0.2.
    var xStartPos = (UserControls.ShapeShared.Helpers.GeometryHelpers.KnittingRangeControlBarWidth - FormattedLabelText.Width) / 2;
    LabelTextPos = ControlBarRect.TopLeft.SubtractY(FormattedLabelText.Height).AdditionX(xStartPos);
  }


  /// <summary>
  /// Hide, and any mode not listed here, make both the body fill and the bar transparent.
  /// </summary>
  private void InitFillingBrushes()
  {
    switch (KnittingRangeShowMode)
    {
      case KnittingRangeShowMode.TableItemColorsVisible:
        StandardFillBrush = KnittingRangePlacementViewModel.ContourDefaultColorBrush;
        ControlBarFillBrush = KnittingRangePlacementViewModel.ControlBarDefaultColorBrush;
        break;

      case KnittingRangeShowMode.YarnColorsVisible:
        StandardFillBrush = KnittingRangePlacementViewModel.ContourYarnColorBrush;
        ControlBarFillBrush = KnittingRangePlacementViewModel.ControlBarYarnColorBrush;
        break;

      case KnittingRangeShowMode.CaColorsVisible:
        StandardFillBrush = KnittingRangePlacementViewModel.ContourCaColorBrush;
        ControlBarFillBrush = KnittingRangePlacementViewModel.ControlBarCaColorBrush;
        break;

      case KnittingRangeShowMode.Hide:
      default:
        StandardFillBrush = Brushes.Transparent;
        ControlBarFillBrush = Brushes.Transparent;
        break;
    }
  }
}
