using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Extensions;
using Phx.Extensions.UI;
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

/// <summary>
///     A breaking point describes the transition of a higher stitch density to a lower
///     or vice versa beyond a shape main sublines descriptions.
///     The breaking point will be created only if both sublines differ in their stitch density
///     e.g. 1. subline: 24 stitches with 6 needles per cm, 2. subline 12 stitches with 3 needles per cm
///     -> create a BreakingPoint at the position between both sublines to show the transition precisely
/// </summary>
public sealed class StitchDensityTransition : DrawingVisualBase, IHitTest
{
    private const double CircleRadius = 1.25;

    //x-axis change on display reference
    private const double OffsetX = 3;
    private const double TriangleHeight = 1;
    /// <summary>
    /// The triangle is 0.75 wide and 1 tall before zoom scaling.
    /// </summary>
    private const double TriangleWidth = 3.0 / 4;

    private readonly StitchDensityTransitionViewModel stitchDensityTransitionViewModel;

    internal StitchDensityTransition(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, StitchDensityTransitionViewModel stitchDensityTransitionViewModel) : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, false)
    {
        this.stitchDensityTransitionViewModel = stitchDensityTransitionViewModel;
        // The center is set before CreateGeometries runs; CreateGeometries repositions it again so
        // zoom changes are applied.
        RepositionCenterPoint();
        StandardFillBrush = Brushes.DarkGray;
        VisualEdgeMode = EdgeMode.Unspecified;
        CreateGeometries();

        // initiates the visualization
        InitiateDrawing();
    }

    /// <summary>
    ///     The center position of the transition mark in ui coordinates
    /// </summary>
    internal Point UiPositionInCm
    {
        get;
        set;
    }

    public Geometry? HitTestGeometry => Geometry;

    internal override void CreateGeometries()
    {
        RepositionCenterPoint();

        // The arrow direction depends on the line side and the sign of its x size: left side with
        // negative size points left, right side with non-negative size points left.
        if (this.stitchDensityTransitionViewModel.TableItemShapeLineViewModel.LineLocationForMainLine == Phx.Components.Data.PatternData.Shape.LineLocation.LeftHalf)
        {
            Geometry = this.stitchDensityTransitionViewModel.TableItemShapeLineViewModel.LineSizeXInStitches < 0 ? CreateTriangleGeometry(true) : CreateTriangleGeometry();
        }
        else
        {
            Geometry = this.stitchDensityTransitionViewModel.TableItemShapeLineViewModel.LineSizeXInStitches < 0 ? CreateTriangleGeometry() : CreateTriangleGeometry(true);
        }
    }

    internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        base.Draw(drawingContext, fillBrush, pen);
        double circleRadiusScaled = CircleRadius * ZoomRescalingFactor;
        // The circle is drawn unfilled around the triangle, so only the triangle gets the fill
        // brush.
        drawingContext.DrawEllipse(null, pen, UiPositionInCm, circleRadiusScaled, circleRadiusScaled);
    }

    internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        ToolTipHelper.InitScreenTipOfStitchDensityTransition(screenTip, this.stitchDensityTransitionViewModel);
    }

    private Geometry CreateTriangleGeometry(bool toLeft = false)
    {
        double triangleWidthScaled = TriangleWidth * ZoomRescalingFactor;
        double triangleHeightScaled = TriangleHeight * ZoomRescalingFactor;

        if (toLeft)
        {
            // Negating the width mirrors every x offset below, so one path serves both directions.
            triangleWidthScaled = triangleWidthScaled.Invert();
        }

        StreamGeometry streamGeometry = new StreamGeometry();

        using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
        {
            //centering on top corner
            Point startPoint = UiPositionInCm.AdditionX(triangleWidthScaled / 2 * 1.3);

            streamGeometryContext.BeginFigure(startPoint, true, true);

            // The back edge lies one width behind the tip, from half a height above it to half a
            // height below.
            startPoint = startPoint.Subtract(triangleWidthScaled, triangleHeightScaled / 2);

            streamGeometryContext.LineTo(startPoint, true, true);

            startPoint = startPoint.AdditionY(triangleHeightScaled);

            streamGeometryContext.LineTo(startPoint, true, true);
        }

        streamGeometry.Freeze();

        return streamGeometry;
    }

    private void RepositionCenterPoint()
    {
        //switch of y axis
        UiPositionInCm = this.stitchDensityTransitionViewModel.PositionInCm.InvertY();

        //change on x-Axis
        UiPositionInCm = UiPositionInCm.X < 0
            ? UiPositionInCm.SubtractX(OffsetX * ZoomRescalingFactor)
            : UiPositionInCm.AdditionX(OffsetX * ZoomRescalingFactor);
    }
}
