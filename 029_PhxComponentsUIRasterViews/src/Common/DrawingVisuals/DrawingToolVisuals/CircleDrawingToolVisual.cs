/*
 * Builds and draws an ellipse preview for the circle tool. CreateGeometry derives a centre and two
 * radii from the host's hit-point bounding rectangle and the start and end points, and Draw
 * renders them with DrawEllipse before the base drawing. A change to CenterPoint requests a new
 * drawing, while the radius setters only store their value.
 */
namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using System;
using System.Windows;
using System.Windows.Media;
using RasterViews.Common.VisualHosts;
using Native.Drawing;
using ViewModelFactory.Drawing;

/// <summary>
/// Represents the circle drawing tool.
/// </summary>
public sealed class CircleDrawingToolVisual : StartEndPointToolDrawingVisualBase
{
    /// <summary>
    /// Centre passed to DrawEllipse, changed through CenterPoint so that a change triggers a
    /// redraw.
    /// </summary>
    private Point centerPoint;
    /// <summary>
    /// Horizontal and vertical radii, stored by RadiusX and RadiusY without starting a redraw.
    /// </summary>
    private double radiusX;
    private double radiusY;

    /// <summary>
    /// Initializes a new instance of the <see cref="CircleDrawingToolVisual"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="drawingBusinessNdAreaViewModel">The drawing view model.</param>
    /// <exception cref="System.ArgumentNullException">visualHostBase</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">zoomValue - Zoom value must be greater than 0</exception>
    public CircleDrawingToolVisual(VisualHostBase visualHostBase, double zoomValue, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        // Seeds the centre from StartPoint before the first drawing pass.
        centerPoint = StartPoint;
        InitiateDrawing();
    }

    /// <summary>
    /// Gets or sets the radius x.
    /// </summary>
    public double RadiusX
    {
        get => radiusX;

        set
        {
            // Changes under 0.001 are ignored, so setting 10.0005 over 10.0 keeps 10.0.
            if (Math.Abs(radiusX - value) < 0.001)
            {
                return;
            }

            radiusX = value;
        }
    }

    /// <summary>
    /// Gets or sets the radius y.
    /// </summary>
    public double RadiusY
    {
        get => radiusY;

        set
        {
            if (Math.Abs(radiusY - value) < 0.001)
            {
                return;
            }

            radiusY = value;
        }
    }

    internal Point CenterPoint
    {
        get => centerPoint;

        set
        {
            if (centerPoint == value)
            {
                return;
            }

            centerPoint = value;

            // Unlike the radii, a centre change requests a new drawing.
            InitiateDrawing();
        }
    }

    /// <summary>
    /// The hard cast throws InvalidCastException if the shared view model is not a circle view
    /// model.
    /// </summary>
    private IDrawingNdAreaCircleViewModel DrawingNdAreaCircleViewModel => (IDrawingNdAreaCircleViewModel)DrawingBusinessNdAreaViewModel;

    /// <inheritdoc/>
    public override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        // draw
        drawingContext.DrawEllipse(fillBrush, pen, CenterPoint, RadiusX, RadiusY);

        // base
        base.Draw(drawingContext, fillBrush, pen);
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "CodeQuality",
        "IDE0051:Remove unused private members",
        Justification = "Method is used in derived classes only.")]
    internal override void CreateGeometry()
    {
        // Only this host type supplies HitPointsBoundingRect; on any other host the previous
        // centre and radii are kept.
        if (VisualHostBase is not DrawingViewNdAreaVisualHostBase hostBase)
        {
            return;
        }

        // check in working mode
        if (DrawingNdAreaCircleViewModel.WorkingMode == WorkingModeKind.ExecuteOverwrite)
        {
            // Collapses the shape to a zero-radius ellipse at (0,0); the centre change also
            // requests a redraw.
            CenterPoint = default;
            RadiusX = 0;
            RadiusY = 0;

            // abort creation
            return;
        }

        // get the variables
        double right = hostBase.HitPointsBoundingRect.Right;
        double top = hostBase.HitPointsBoundingRect.Top;
        double left, bottom;

        // Mirrors the right and top edges about the start point so the start becomes the centre:
        // with right 30 and StartPoint.X 10, left is -10, the centre X is 10 and RadiusX is 20.
        if (DrawingNdAreaCircleViewModel.IsStartOnCenter)
        {
            left = right - (2.0 * (right - StartPoint.X));
            bottom = top - (2.0 * (top - StartPoint.Y));
        }
        else
        {
            // Otherwise the centre lies halfway between the smaller start/end X and right: with
            // left 20 and right 50, the centre X is 35 and RadiusX is 15.
            left = Math.Min(StartPoint.X, EndPoint.X);
            bottom = Math.Max(StartPoint.Y, EndPoint.Y);
        }

        // calculate the variables
        CenterPoint = new Point(right - ((right - left) / 2.0), top - ((top - bottom) / 2.0));
        // Radii are the distances from the centre to the right and top edges.
        RadiusX = right - CenterPoint.X;
        RadiusY = top - CenterPoint.Y;
    }

    /// <inheritdoc />
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "CodeQuality",
        "IDE0051:Remove unused private members",
        Justification = "Method is used in derived classes only.")]
    internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
    {
    }
}
