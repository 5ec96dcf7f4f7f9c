/*
 * Base for tools defined by an ordered set of grasper points. Assigning GrasperPoints copies the
 * first point to StartPoint and the last to EndPoint, then refreshes. Each point setter redraws
 * only when its own value changes. Draw renders the base geometry first and then calls
 * DrawStartEndPoint with the same fill brush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.RightsManagement;
using System.Windows;
using System.Windows.Media;

using Phx.Components.Native.Graphs;
using Phx.Components.Native.Docking;
using Phx.Components.Native.Enums;
using Phx.Components.Utils.PointInPolyService;
using Phx.Components.Native.Drawing;
using Phx.Components.Native.Shapes.RasterShapes;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.Enums;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

public abstract class StartEndPointToolDrawingVisualBase : DrawingToolVisualBase
{
    private Point endPoint;
    private Point startPoint;
    /// <summary>
    /// Starts empty rather than null, so readers get a collection before the first assignment.
    /// </summary>
    private IReadOnlyCollection<Point> grasperPoints = Array.Empty<Point>();

    protected StartEndPointToolDrawingVisualBase(
        VisualHostBase visualHostBase,
        double zoomValue,
        IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        StandardPenBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF1E90FF")!;
        PenDefaultThickness = 2;
        // Unspecified is WPF's default edge mode, which keeps anti-aliased edges.
        VisualEdgeMode = EdgeMode.Unspecified;
    }

    public IReadOnlyCollection<Point> GrasperPoints
    {
        get { return grasperPoints; }
        set
        {
            grasperPoints = value;
            // An empty collection sets both start and end to (0,0), and a single point makes them
            // equal. A null value must not be assigned, because FirstOrDefault throws on null.
            StartPoint = GrasperPoints.FirstOrDefault();
            EndPoint = GrasperPoints.LastOrDefault();
            // Refresh runs even when start and end are unchanged, since the points between them
            // may have changed.
            Refresh();
        }
    }

    internal Point EndPoint
    {
        get
        {
            return endPoint;
        }

        set
        {
            // An equal point returns early, so repeated assignments do not redraw.
            if (endPoint == value)
            {
                return;
            }

            endPoint = value;
            InitiateDrawing();
        }
    }

    internal Point StartPoint
    {
        get
        {
            return startPoint;
        }

        set
        {
            if (startPoint == value)
            {
                return;
            }

            startPoint = value;
            InitiateDrawing();
        }
    }

    public override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        base.Draw(drawingContext, fillBrush, pen);
        DrawStartEndPoint(drawingContext, fillBrush);
    }

    public void DrawStartEndPoint(DrawingContext drawingContext, Brush fillBrush)
    {
        // A null collection ends the call before any drawing.
        if (GrasperPoints == null)
        {
            return;
        }

        GrasperPoints.Any();
    }
}
