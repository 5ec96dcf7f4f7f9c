/*
 * Draws a mark point as a small circle whose radius grows with the zoom rescaling factor. Image or
 * brush rendering, hit testing and the forced and normal image visibility flags are all handed to
 * one ImageOrBrushAddOn built from the view model. CreateGeometries must run before
 * CreateMirroringGeometry gives a usable result, because it sets CurrentRadiusEllipse, which the
 * half-circle mirroring shape reads. Mouse-over changes are passed on to the table item view model
 * so that it can highlight the mark.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions.UI;
using Phx.Translation;
using System;
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

/// <summary>
///     Defines the ShapeMarkPoint specific <see cref="GradingPointBase"/>, that visually represents a mark point
///     within a shape or segment in the graphical SingleShape or Shape view
///     e.g. shows shape x/y-axis props, shape segment x/y-axis props and respective segment x/y-override values
/// </summary>
internal abstract class ShapeMarkBase : GradingPointBase, IImageOrBrushAddOn
{
    /// <summary>
    /// Unscaled radius; at a rescaling factor of 2 the drawn circle gets radius 1.6.
    /// </summary>
    private const double RadiusEllipse = 0.8;

    internal ShapeMarkBase(
        double zoomValue,
        double zoomRescalingFactor,
        Point visualOffsetOfDrawingVisuals,
        int rotationAngle,
        ShapeMarkViewModelBase shapeMarkViewModelBase,
        bool isMarkPointImagesVisible) : base(zoomValue,
        zoomRescalingFactor,
        visualOffsetOfDrawingVisuals,
        rotationAngle,
        shapeMarkViewModelBase)
    {
        this.ShapeMarkViewModelBase = shapeMarkViewModelBase;
        VisualEdgeMode = EdgeMode.Unspecified;
        // The add-on is created once here and is never null afterwards, so the visibility
        // properties and InitializeImage can use it without checks.
        this.ImageOrBrushAddOn = new ImageOrBrushAddOn(shapeMarkViewModelBase.TableItemShapeMarkViewModel, shapeMarkViewModelBase.GksSingleShapeViewModel, isMarkPointImagesVisible);
    }

    /// <inheritdoc />
    public override Geometry? HitTestGeometry => this.ImageOrBrushAddOn?.CombinedGeometry?.Geometry1;

    public ImageOrBrushAddOn ImageOrBrushAddOn
    {
        get;
        set;
    }

    public bool IsImageVisibleForced
    {
        get => this.ImageOrBrushAddOn.IsImageVisibleForced;
        set
        {
            // Unchanged values return early, so setting the same value does not trigger a redraw.
            if (this.ImageOrBrushAddOn.IsImageVisibleForced == value)
            {
                return;
            }

            this.ImageOrBrushAddOn.IsImageVisibleForced = value;
            // A redraw is needed because the add-on only takes effect when Draw runs again.
            InitiateDrawing();
        }
    }

    /// <summary>
    /// Zoom-scaled radius; it stays zero until CreateGeometries has run.
    /// </summary>
    internal double CurrentRadiusEllipse
    {
        get;
        private set;
    }

    internal ShapeMarkViewModelBase ShapeMarkViewModelBase
    {
        get;
    }

    internal Key16 TableItemShapeMarkKey => ShapeMarkViewModelBase.TableItemShapeMarkViewModel.Key;

    public bool IsImageVisible
    {
        get => this.ImageOrBrushAddOn.IsImageVisible;
        set
        {
            if (this.ImageOrBrushAddOn.IsImageVisible == value)
            {
                return;
            }

            this.ImageOrBrushAddOn.IsImageVisible = value;
            InitiateDrawing();
        }
    }

    public ITableItemShapeMarkViewModel? TableItemShapeMarkViewModel => ShapeMarkViewModelBase?.TableItemShapeMarkViewModel;

    public void InitializeImage() => this.ImageOrBrushAddOn.InitializeImage(UiPointInCmOrStitches, ZoomRescalingFactor);

    public override void DrawingVisualState_DrawingStateChanged(object sender, DrawingVisualStateKind drawingVisualStateKind)
    {
        base.DrawingVisualState_DrawingStateChanged(sender, drawingVisualStateKind);

        if (sender is DrawingVisualState drawingVisualState)
        {
            if (drawingVisualStateKind == DrawingVisualStateKind.MouseOver)
            {
                // The null-forgiving access assumes every mark has a table item view model; only
                // mouse-over changes are forwarded, and other state kinds are handled by the base
                // alone.
                TableItemShapeMarkViewModel!.SetHighlightMouseOver(drawingVisualState.IsMouseOver);
            }
        }
    }

    /// <inheritdoc />
    protected override Geometry CreateMirroringGeometry()
    {
        //standard = 270 (from south to north)
        double startDegree = 270;

        // With a clockwise 180-degree sweep, 270 runs from the top through the right to the
        // bottom, and 90 runs from the bottom through the left to the top, so the half circle
        // faces the point's own half.
        if (GksGradingPointViewModel.IsCurrentPointLocationLeftHalf)
        {
            startDegree = 90;
        }

        // The square is centred on the point: its top-left corner is the point minus the radius,
        // and its side is twice the radius.
        return CreateArcDrawing(new Rect(UiPointInCmOrStitches.Subtract(CurrentRadiusEllipse), new Size(CurrentRadiusEllipse * 2, CurrentRadiusEllipse * 2)), startDegree, 180);
    }

    internal override void CreateGeometries()
    {
        // This is set first because both the ellipse below and the mirroring geometry depend on
        // the new radius.
        CurrentRadiusEllipse = RadiusEllipse * ZoomRescalingFactor;

        Geometry = new EllipseGeometry(UiPointInCmOrStitches, CurrentRadiusEllipse, CurrentRadiusEllipse);
        Geometry.Freeze();

        // The image is placed again with the current point and zoom each time the geometry is
        // rebuilt.
        this.ImageOrBrushAddOn.InitializeImage(UiPointInCmOrStitches, ZoomRescalingFactor);

        base.CreateGeometries();
    }

    internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        // The add-on is drawn before the base, so whatever the base draws lies on top of the image
        // or brush.
        this.ImageOrBrushAddOn.Draw(drawingContext, fillBrush, pen);

        base.Draw(drawingContext, fillBrush, pen);
    }

    internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        screenTip.Header = TranslationManager.Translation["ShapeMarkVectorGks_ShapeMarkPoint"].ToString();
        screenTip.Description = ToolTipHelper.CreateToolTipOfMarkPoint(ShapeMarkViewModelBase);
    }

    private static Geometry CreateArcDrawing(Rect rect, double startDegrees, double sweepDegrees)
    {
        // The trigonometry works in radians, so degrees are multiplied by pi/180.
        double startDegreeRadian = startDegrees * Math.PI / 180;
        double sweepDegreeRadian = sweepDegrees * Math.PI / 180;
        double halfWidth = rect.Width / 2;
        double halfHeight = rect.Height / 2;
        // Each end point is the rect centre plus cos/sin times the half size; for a rect at (0,0)
        // sized 2x2, 270 degrees gives the start (1,0) and 90 gives the end (1,2).
        double startPointX = rect.X + halfWidth + (Math.Cos(startDegreeRadian) * halfWidth);
        double startPointY = rect.Y + halfHeight + (Math.Sin(startDegreeRadian) * halfHeight);
        double endPointX = rect.X + halfWidth + (Math.Cos(startDegreeRadian + sweepDegreeRadian) * halfWidth);
        double endPointY = rect.Y + halfHeight + (Math.Sin(startDegreeRadian + sweepDegreeRadian) * halfHeight);

        StreamGeometry streamGeometry = new StreamGeometry();

        using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
        {
            // Exactly 180 gives false; for opposite end points both arcs are equal, so only the
            // sweep direction chooses the side.
            bool largeArc = Math.Abs(sweepDegrees) > 180;

            SweepDirection sweepDirection = sweepDegrees < 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;

            // The figure is filled and closed, so the straight closing segment back to the start
            // turns the arc into a half disc.
            streamGeometryContext.BeginFigure(new Point(startPointX, startPointY), true, true);
            streamGeometryContext.ArcTo(new Point(endPointX, endPointY), new Size(halfWidth, halfHeight), 0, largeArc, sweepDirection, false, false);
        }

        streamGeometry.Freeze();

        return streamGeometry;
    }
}
