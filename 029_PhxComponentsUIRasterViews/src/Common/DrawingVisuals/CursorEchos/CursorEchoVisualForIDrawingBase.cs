using System.Windows;
using System.Windows.Media;

using Phx.Components.Infrastructure;
using Phx.Components.Native.Drawing;
using Phx.Components.Utils.PointInPolyService;

using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.Struct.SelectionStates;
using Phx.Components.UI.RasterViews.Common.DrawingVisualStates;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;

/// <summary>
/// Inherited by cursor echos that will be using with Drawing2
/// </summary>
public abstract class CursorEchoVisualForIDrawingBase : CursorEchoVisualBase, ICleanup
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CursorEchoVisualForIDrawingBase"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="drawing2"></param>
    protected CursorEchoVisualForIDrawingBase(
        VisualHostBase visualHostBase,
        double zoomValue,
        IDrawing2 drawing2)
        : base(visualHostBase, zoomValue)
    {
        // The subscription made here stays in place until Cleanup is called, and it keeps this
        // echo referenced by the drawing.
        CurrentActiveIDrawing2 = drawing2;
        AttachToCurrentDrawingToolEvents();
    }

    internal IDrawing2 CurrentActiveIDrawing2 { get; }

    /// <summary>
    /// Must be called when the echo is discarded, or the drawing's event keeps it alive and it
    /// keeps receiving changes.
    /// </summary>
    public void Cleanup()
    {
        if (CurrentActiveIDrawing2 != null)
        {
            CurrentActiveIDrawing2.DrawingPropertyChanged -=
                CurrentActiveDrawing_2_OnDrawingPropertyChanged;
        }
    }

    /// <summary>
    /// Currents the active drawing_2 event_ on drawing property changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="drawing2PropertyKind">The propertyChangedEventArgs.</param>
    internal virtual void CurrentActiveDrawing_2_DrawingPropertyHasChanged(object sender, Drawing2PropertyKind drawing2PropertyKind)
    {
    }

    /// <summary>
    /// Styles the fill brush based on the ViewItemState.
    /// </summary>
    /// <param name="fillBrush">Fill brush.</param>
    internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
    {
    }

    /// <summary>
    /// Attaches to current drawing tool events.
    /// </summary>
    private void AttachToCurrentDrawingToolEvents()
    {
        if (CurrentActiveIDrawing2 != null)
        {
            CurrentActiveIDrawing2.DrawingPropertyChanged += CurrentActiveDrawing_2_OnDrawingPropertyChanged;
        }
    }

    /// <summary>
    /// Currents the active drawing_2 event_ on drawing property changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="drawing2PropertyKind">The propertyChangedEventArgs.</param>
    private void CurrentActiveDrawing_2_OnDrawingPropertyChanged(object sender, Drawing2PropertyKind drawing2PropertyKind)
    {
        // The private handler passes the event to an overridable hook so subclasses never
        // subscribe or unsubscribe themselves.
        CurrentActiveDrawing_2_DrawingPropertyHasChanged(sender, drawing2PropertyKind);
    }
}
