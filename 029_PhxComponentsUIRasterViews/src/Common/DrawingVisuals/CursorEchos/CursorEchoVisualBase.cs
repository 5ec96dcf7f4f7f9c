/*
 * Gives every cursor echo the same standard pen, red, one pixel wide and frozen, and stores the
 * host it draws into for the subclasses.
 */
using System.Windows.Media;

using Phx.Components.UI.RasterViews.Common.VisualHosts;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;

public abstract class CursorEchoVisualBase : DrawingVisualBase
{
    protected CursorEchoVisualBase(VisualHostBase visualHostBase, double zoomValue)
        : base(visualHostBase, zoomValue)
    {
        StandardPen = new Pen(Brushes.Red, 1);
        StandardPen.Freeze();

        VisualHostBase = visualHostBase;
    }
}
