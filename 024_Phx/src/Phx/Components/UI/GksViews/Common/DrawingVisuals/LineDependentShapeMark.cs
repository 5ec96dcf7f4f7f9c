/*
 * Draws a line-dependent mark as a small circle on the mark's point and a larger circle offset
 * diagonally up and to one side, joined by a short line between their rims, all scaled by the zoom
 * rescaling factor. The constructor sets the point and creates the image add-on before building
 * geometry, since CreateGeometries reads the point and initialises the add-on's image.
 */
using System.Windows.Media;

using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Extensions.UI;
using System.Windows;


namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

internal sealed class LineDependentShapeMark
  : ShapeMarkBase
{
  private const double RadiusEllipse = 0.1;

  internal LineDependentShapeMark(
    double zoomValue,
    double zoomRescalingFactor,
    Point visualOffsetOfDrawingVisuals,
    int rotationAngle,
    LineDependentShapeMarkViewModel lineDependentShapeMarkViewModel,
    bool isMarkPointImagesVisible)
    : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, lineDependentShapeMarkViewModel, isMarkPointImagesVisible)
  {
    LineDependentShapeMarkViewModel = lineDependentShapeMarkViewModel;
    UiPointInCmOrStitches = lineDependentShapeMarkViewModel.AbsolutePositionInCmOrStitches.InvertY();
    StandardPenBrush = ColorResource.MarkLinePointBorder;
    StandardFillBrush = ColorResource.MarkLinePointFill;
    // Unspecified edge mode keeps the default antialiased rendering for the curved outlines.
    VisualEdgeMode = EdgeMode.Unspecified;

    Opacity = 0.8;
    ImageOrBrushAddOn =
      new ImageOrBrushAddOn(lineDependentShapeMarkViewModel.TableItemShapeMarkViewModel, lineDependentShapeMarkViewModel.GksSingleShapeViewModel,
        isMarkPointImagesVisible);
    CreateGeometries();
    InitiateDrawing();
  }

  public LineDependentShapeMarkViewModel LineDependentShapeMarkViewModel
  {
    get;
  }

  /// <summary>
  /// At a rescaling factor of 1 the outer radius is 0.5, the inner radius 0.1 and the diagonal
  /// offset 2.5. The 45° sine and cosine, about 0.707, put the line's ends on each circle's rim,
  /// about 0.071 from the inner centre and 0.354 from the outer one on each axis.
  /// </summary>
  internal override void CreateGeometries()
  {
    double ellipseRadius1 = 0.5 * ZoomRescalingFactor;
    double ellipseRadius2 = RadiusEllipse * ZoomRescalingFactor;
    double lineLength = 2.5 * ZoomRescalingFactor;
    double angle = 0.785398163397448 /*45°*/;
    double innerCrossPointX = Math.Sin(angle) * ellipseRadius2;
    double innerCrossPointY = Math.Cos(angle) * ellipseRadius2;
    double deltaLine1 = Math.Sin(angle) * ellipseRadius1;
    double deltaLine2 = Math.Cos(angle) * ellipseRadius1;
    Point lineStartPoint;
    Point lineMiddlePoint;
    Point lineEndPoint;
    // Marks on the right half mirror the layout, with the line ending up and to the left of the
    // point.
    if (LineDependentShapeMarkViewModel.TableItemShapeLineViewModel.LineLocationForMainLine.Equals(LineLocation.RightHalf))
    {
      lineStartPoint = UiPointInCmOrStitches.Subtract(lineLength);
      lineMiddlePoint = lineStartPoint.Addition(deltaLine2, deltaLine1);
      lineEndPoint = UiPointInCmOrStitches.SubtractX(innerCrossPointY).SubtractY(innerCrossPointX);
    }
    else
      // left border   
    {
      // With the point at (10,10), the outer circle is centred at (12.5,7.5), the line starts on
      // its rim at about (12.146,7.854) and ends on the inner rim at about (10.071,9.929).
      lineStartPoint = UiPointInCmOrStitches.AdditionX(lineLength).SubtractY(lineLength);
      lineMiddlePoint = lineStartPoint.SubtractX(deltaLine2).AdditionY(deltaLine1);
      lineEndPoint = UiPointInCmOrStitches.AdditionX(innerCrossPointY).SubtractY(innerCrossPointX);
    }
    
    var ellipseInner = new EllipseGeometry(UiPointInCmOrStitches, ellipseRadius2, ellipseRadius2);

    var ellipseOuter = new EllipseGeometry(lineStartPoint, ellipseRadius1, ellipseRadius1);
    var lineToEllipseOuter = new LineGeometry(lineEndPoint, lineMiddlePoint);
    var combinedGeometry = new GeometryGroup();
    combinedGeometry.Children.Add(lineToEllipseOuter);
    combinedGeometry.Children.Add(ellipseOuter);
    combinedGeometry.Children.Add(ellipseInner);
    combinedGeometry.Freeze();

    Geometry = combinedGeometry;

    // The image is positioned again here, so it follows the point and scale each time the
    // geometries are rebuilt.
    ImageOrBrushAddOn.InitializeImage(UiPointInCmOrStitches, ZoomRescalingFactor);
  }

  internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
  {
    // The add-on is drawn first so the mark's own geometry is painted over it.
    ImageOrBrushAddOn.Draw(drawingContext, fillBrush, pen);
    base.Draw(drawingContext, fillBrush, pen);
  }

  internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
  {
    ToolTipHelper.InitScreenTipOfLineDependentShapeMark(screenTip, LineDependentShapeMarkViewModel);
  }

  internal override void SetMovingFixedDirectionType()
  {
    // Sets LeftEdge as the fixed direction type for moving this mark, whichever half its line lies
    // on.
    MovingFixedDirectionType = Business.FixedDirectionType.LeftEdge;
  }
}
