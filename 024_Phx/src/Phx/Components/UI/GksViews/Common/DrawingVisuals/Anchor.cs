/*
 * Draws an anchor that links a grading point of a base shape element to one of an additional shape
 * element. It is drawn as a dashed, unfilled cubic Bezier between the two points, with small
 * circles and marker images at both ends and labels for the horizontal and/or vertical offset in
 * stitches. Both points are read from the view model with Y inverted. CreateGeometries rebuilds
 * the curve, circles and labels from them, and Draw only reads what it produced, so each position
 * change re-runs it first. The normal move methods change the additional point, and two separate
 * methods move the base point.
 */
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using System.Globalization;
using System.Windows;
using Phx.Extensions.UI;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.Helpers;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

internal sealed class Anchor : DrawingVisualMoveable
{
    /// <summary>
    /// The view model is stored first because the point setup and CreateGeometries read it, and the
    /// geometries are built before InitiateDrawing so the first draw has circles and a curve.
    /// </summary>
    internal Anchor(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, AnchorViewModelBase anchorViewModelBase)
        : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, anchorViewModelBase)
    {
        AnchorViewModelBase = anchorViewModelBase;

        StandardFillBrush = System.Windows.Media.Brushes.Coral;
        // Dashes of 3 on and 3 off, in units of pen thickness, give the link its dashed look; Draw
        // removes the dashes only for the end circles of a selected anchor.
        CurrentPen.DashStyle = new DashStyle() { Dashes = [3.0d, 3.0d] };
        VisualEdgeMode = System.Windows.Media.EdgeMode.Unspecified;

        UiPointAdditionalShapeElement = AnchorViewModelBase.GradingPointAdditionalShapeElement.AbsolutePositionInCmOrStitches.InvertY();
        UiPointBaseShapeElement = AnchorViewModelBase.GradingPointBaseShapeElement.AbsolutePositionInCmOrStitches.InvertY();

        CreateGeometries();
        InitiateDrawing();
    }

    /// <summary>
    /// True only while the base move call runs inside MoveAbsoluteTo or MoveDeltaTo; Draw skips the
    /// offset labels while it is set.
    /// </summary>
    internal bool IsInMoveAction { get; set; }
    public Point UiPointAdditionalShapeElement { get; set; }
    public Point UiPointBaseShapeElement { get; set; }
    public EllipseGeometry PointGeometryBaseShapeElement { get; set; }
    public EllipseGeometry PointGeometryAdditionalShapeElement { get; set; }
    public Point FirstFulcrum { get; set; }
    public Point SecondFulcrum { get; set; }
    public Point StartPoint { get; set; }
    public Point EndPoint { get; set; }
    public override FixedDirectionType MovingFixedDirectionType { get; set; }
    /// <summary>
    /// Stays null until CreateGeometries runs for a matching anchor type: horizontal text for
    /// horizontal or combined anchors, vertical text for vertical or combined ones.
    /// </summary>
    public FormattedText TextHorizontalOffsetInStitches { get; set; }
    public FormattedText TextVerticalOffsetInStitches { get; set; }
    public Point TextPositionPointHorizontal { get; set; }
    public Point TextPositionPointVertical { get; set; }

    internal AnchorViewModelBase AnchorViewModelBase { get; }

    /// <summary>
    /// Moves only the additional point to the given absolute position; the base point stays where
    /// it is, and the geometry is rebuilt before the base move so the curve follows.
    /// </summary>
    public override void MoveAbsoluteTo(Point newPosition)
    {
        UiPointAdditionalShapeElement = newPosition;
        CreateGeometries();
        IsInMoveAction = true;
        base.MoveAbsoluteTo(newPosition);
        IsInMoveAction = false;
    }

    public override void MoveDeltaTo(Point delta)
    {
        // The delta is added to the view model's stored position, not to the current UI point, so
        // each call is measured from the same origin: deltas (2,0) and then (5,0) end 5 units from
        // the stored point, not 7.
        UiPointAdditionalShapeElement = AnchorViewModelBase.GradingPointAdditionalShapeElement.AbsolutePositionInCmOrStitches.InvertY().Addition(delta);
        CreateGeometries();
        IsInMoveAction = true;
        base.MoveDeltaTo(delta);
        IsInMoveAction = false;
    }

    internal override void CreateGeometries()
    {
        // The circle radius grows with the zoom rescaling factor; for example, a factor of 2 gives
        // a radius of 1.8.
        var radius = 0.9d * ZoomRescalingFactor;
        PointGeometryBaseShapeElement = new(UiPointBaseShapeElement, radius, radius);
        PointGeometryAdditionalShapeElement = new(UiPointAdditionalShapeElement, radius, radius);

        var completeGeometry = new GeometryGroup();

        // Control points are derived from the absolute spread between the two points, and a spread
        // under 10 on an axis counts as aligned on that axis.
        var deltaX = Math.Abs(UiPointAdditionalShapeElement.X - UiPointBaseShapeElement.X);
        var deltaY = Math.Abs(UiPointAdditionalShapeElement.Y - UiPointBaseShapeElement.Y);

        var offSetXStartPoint = 0;
        var offSetXEndPoint = 0;

        // When the points are nearly vertically aligned, the curve would collapse to a straight
        // segment. Both control points are moved 10 to one side, or to opposite sides when the
        // points nearly coincide.
        if (deltaX < 10)
        {
            if (deltaY < 10)
            {
                if (UiPointAdditionalShapeElement.X > UiPointBaseShapeElement.X)
                {
                    offSetXStartPoint = -10;
                    offSetXEndPoint = 10;
                }
                else
                {
                    offSetXStartPoint = 10;
                    offSetXEndPoint = -10;
                }
            }
            else if (UiPointAdditionalShapeElement.X > UiPointBaseShapeElement.X)
            {
                offSetXStartPoint = 10;
                offSetXEndPoint = 10;
            }
            else
            {
                offSetXStartPoint = -10;
                offSetXEndPoint = -10;
            }
        }

        // By default each control point sits a third of the vertical spread away from its end,
        // pointing toward the other. For example, base (0,0) and additional (30,60) give deltaX
        // 30, so the X offsets stay 0, the Y offsets become -20, and the control points are (0,20)
        // and (30,40).
        var offSetYStartPoint = deltaY / 3;
        var offSetYEndPoint = deltaY / 3;

        if (UiPointAdditionalShapeElement.Y > UiPointBaseShapeElement.Y)
        {
            offSetYStartPoint = -offSetYStartPoint;
            offSetYEndPoint = -offSetYEndPoint;
        }

        // When the points are nearly horizontally aligned, fixed ±10 values replace the thirds so
        // the curve still bows. For example, base (0,0) and additional (5,3) give X offsets -10/10
        // and Y offsets 10/-10, so the control points are (-10,-10) and (15,-7).
        if (deltaY < 10)
        {
            if (deltaX < 10)
            {
                offSetYStartPoint = 10d;
                offSetYEndPoint = -10d;
            }
            else if (UiPointBaseShapeElement.Y > UiPointAdditionalShapeElement.Y)
            {
                offSetYStartPoint = 10d;
                offSetYEndPoint = -10d;
            }
            else
            {
                offSetYStartPoint = -10d;
                offSetYEndPoint = 10d;
            }
        }

        // In Y the start offset is subtracted but the end offset is added, which turns the shared
        // thirds into control points that face each other.
        var firstStartPoint = new Point(UiPointBaseShapeElement.X + offSetXStartPoint, UiPointBaseShapeElement.Y - offSetYStartPoint);
        var firstEndPoint = new Point(UiPointAdditionalShapeElement.X + offSetXEndPoint, UiPointAdditionalShapeElement.Y + offSetYEndPoint);
        var secondEndPoint = new Point(UiPointAdditionalShapeElement.X, UiPointAdditionalShapeElement.Y);

        StartPoint = UiPointBaseShapeElement;
        FirstFulcrum = firstStartPoint;
        SecondFulcrum = firstEndPoint;
        EndPoint = secondEndPoint;

        // One PolyBezierSegment with three points forms a single cubic Bezier from StartPoint
        // through the two fulcrums to EndPoint.
        var pathGeometry = new PathGeometry();
        var pathFigure = new PathFigure { IsFilled = false, StartPoint = StartPoint };
        var points = new PointCollection(3) { firstStartPoint, firstEndPoint, secondEndPoint };
        var pathSegmentCollection = new PathSegmentCollection { new PolyBezierSegment() { Points = points } };
        pathFigure.Segments = pathSegmentCollection;
        pathGeometry.Figures.Add(pathFigure);

        completeGeometry.Children.Add(pathGeometry);
        // The group is frozen after it is built; it is never edited afterwards, only replaced by
        // the next call.
        completeGeometry.Freeze();

        Geometry = completeGeometry;

        // Combined anchors get both labels, each prefixed with a corner glyph so the two read as a
        // pair.
        if (AnchorViewModelBase is AnchorViewModelHorizontal || AnchorViewModelBase is AnchorViewModelCombined)
        {
            TextHorizontalOffsetInStitches = CreateText((AnchorViewModelBase is AnchorViewModelCombined ? "┌ " : "")
                + "X: " + AnchorViewModelBase.AdditionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementAnchorViewModel.HorizontalOffsetInStitches
                + DimensionBase.stitchChar);
        }

        if (AnchorViewModelBase is AnchorViewModelVertical || AnchorViewModelBase is AnchorViewModelCombined)
        {
            TextVerticalOffsetInStitches = CreateText((AnchorViewModelBase is AnchorViewModelCombined ? "└ " : "")
                + "Y: " + AnchorViewModelBase.AdditionalShapeElementViewModel.ShapeElementDataViewModel.ShapeElementAnchorViewModel.VerticalOffsetInStitches
                + DimensionBase.stitchChar);
        }

        // Labels sit at the second control point, and the vertical label is shifted by 2 ×
        // ZoomRescalingFactor in Y so a combined anchor's two lines do not overlap.
        var horizontalTextPosition = firstEndPoint;
        TextPositionPointHorizontal = horizontalTextPosition;
        TextPositionPointVertical = horizontalTextPosition.AdditionY(2d * ZoomRescalingFactor);
    }

    internal FormattedText CreateText(string dimensionText)
    {
        // The base size is 9 in stitch view and 7 otherwise; it is then stepped up with zoom and
        // divided by ZoomValue. For example, stitch view at zoom 4 passes the 3.8 step, giving 9 ×
        // 1.625 = 14.625 and an em size of 14.625 / 4 ≈ 3.66; below zoom 1.9 no multiplier
        // applies.
        var textSize = AnchorViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase.IsViewInStitchUnit ? 9d : 7d;
        if (ZoomValue >= 8d - 2.1d) // => 5.9
        {
            textSize *= 2d;
        }
        else if (ZoomValue >= 8d - 3.3d) // => 4.7
        {
            textSize *= 1.75d;
        }
        else if (ZoomValue >= 8d - 4.2d) // => 3.8
        {
            textSize *= 1.625d;
        }
        else if (ZoomValue >= 8d - 5d) // => 3.0
        {
            textSize *= 1.50d;
        }
        else if (ZoomValue >= 8d - 5.6d) // => 2.4
        {
            textSize *= 1.375d;
        }
        else if (ZoomValue >= 8d - 6.1d) // => 1.9
        {
            textSize *= 1.25d;
        }

        var textWeight = FontWeights.Normal;
        var textStyle = FontStyles.Normal;
        var textStretch = FontStretches.Normal;

        var formattedText = new FormattedText(
            dimensionText,
            CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight,
            new Typeface(new FontFamily("P1Symbols"), textStyle, textWeight, textStretch),
            textSize / ZoomValue,
            System.Windows.Media.Brushes.Black,
            VisualHelperClass.PixelsPerDip);

        return formattedText;
    }

    internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        // Marker images are squares 2 × ZoomRescalingFactor wide. The base image is shifted left
        // by its width so it ends at the base point, while the additional image starts at its
        // point.
        var markerSize = new System.Windows.Size(2d * ZoomRescalingFactor, 2d * ZoomRescalingFactor);
        var baseImageRect = new System.Windows.Rect(PointGeometryBaseShapeElement.Center.SubtractX(markerSize.Width), markerSize);
        drawingContext.DrawImage(UserControls.ShapeShared.Helpers.GeometryHelpers.AnchorBaseShapeElementImage, baseImageRect);
        var additionalImageRect = new System.Windows.Rect(PointGeometryAdditionalShapeElement.Center, markerSize);
        drawingContext.DrawImage(UserControls.ShapeShared.Helpers.GeometryHelpers.AnchorAdditionalShapeElementImage, additionalImageRect);

        if (DrawingVisualState.IsSelected)
        {
            // The pens are cloned so the selection thickness and the undashed circles leave the
            // passed pen unchanged; a thickness of 1.5 / ZoomValue keeps the width constant on
            // screen.
            var selectedPen = pen.Clone();
            selectedPen.Thickness = 1.5 / ZoomValue; // Special case!

            base.Draw(drawingContext, fillBrush, selectedPen);

            var selectedPen2 = pen.Clone();
            selectedPen2.DashStyle = null;
            drawingContext.DrawGeometry(fillBrush, selectedPen2, PointGeometryBaseShapeElement);
            drawingContext.DrawGeometry(fillBrush, selectedPen2, PointGeometryAdditionalShapeElement);
        }
        else
        {
            base.Draw(drawingContext, fillBrush, pen);
        }

        // Offset labels are drawn only when no move of the additional point is under way.
        if (!IsInMoveAction)
        {
            // One of the two texts stays unset for purely horizontal or purely vertical anchors;
            // only the texts that were created are drawn.
            if (TextVerticalOffsetInStitches != null)
            {
                drawingContext.DrawText(TextVerticalOffsetInStitches, TextPositionPointVertical);
            }

            if (TextHorizontalOffsetInStitches != null)
            {
                drawingContext.DrawText(TextHorizontalOffsetInStitches, TextPositionPointHorizontal);
            }
        }
    }

    internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        ToolTipHelper.InitScreenTipOfAnchor(screenTip, AnchorViewModelBase);
    }

    /// <summary>
    /// Moves the base point instead; unlike the additional-point moves it leaves IsInMoveAction
    /// false, so the labels keep being drawn.
    /// </summary>
    internal void MoveGradingPointBaseShapeElementAbsoluteTo(Point newPosition)
    {
        UiPointBaseShapeElement = newPosition;
        CreateGeometries();
        base.MoveAbsoluteTo(newPosition);
    }

    internal void MoveGradingPointBaseShapeElementDeltaTo(Point delta)
    {
        // Applies the same rule as MoveDeltaTo, stored position plus delta, to the base point.
        UiPointBaseShapeElement = AnchorViewModelBase.GradingPointBaseShapeElement.AbsolutePositionInCmOrStitches.InvertY().Addition(delta);
        CreateGeometries();
        base.MoveDeltaTo(delta);
    }
}
