namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.Controls;
using RasterViews.Common.Interfaces;
using RasterViews.Common.VisualHosts;
using RasterViews.ViewModels.Models;
using Business;
using ViewModelFactory.Drawing;

/// <summary>
/// Base class for the grasper visual.
/// </summary>
public abstract class GrasperVisualBase : DrawingToolVisualBase, IMoveableItem
{
    /// <summary>
    /// Replaced only through GrasperModel, which triggers a redraw.
    /// </summary>
    private GrasperModel grasperModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="GrasperVisualBase"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="grasperModel">The grasper model.</param>
    /// <param name="drawingBusinessNdAreaViewModel">The drawing view model.</param>
    /// <exception cref="System.ArgumentNullException">grasperModel</exception>
    /// <exception cref="System.ArgumentNullException">visualHostBase</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">zoomValue - Zoom value must be greater than 0</exception>
    protected GrasperVisualBase(VisualHostBase visualHostBase, double zoomValue, GrasperModel grasperModel, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        this.grasperModel = grasperModel;
        // Unspecified edge mode leaves the small square anti-aliased.
        VisualEdgeMode = EdgeMode.Unspecified;
    }

    /// <summary>
    /// Gets or sets the cursor.
    /// </summary>
    public Cursor Cursor { get; set; }

    /// <summary>
    /// Gets or sets the grasper model of the visual.
    /// </summary>
    internal GrasperModel GrasperModel
    {
        get => grasperModel;
        set
        {
            // The check compares references, not values, so assigning the same instance skips the
            // redraw while a new, equal instance still redraws.
            if (ReferenceEquals(grasperModel, value))
            {
                return;
            }

            grasperModel = value;
            InitiateDrawing();
        }
    }

    /// <inheritdoc />
    public void MoveAbsoluteTo(Point newPosition)
    {
    }

    /// <inheritdoc />
    public FixedDirectionType MovingFixedDirectionType { get; set; }

    /// <inheritdoc />
    public bool IsMovingFixed => false;
}
