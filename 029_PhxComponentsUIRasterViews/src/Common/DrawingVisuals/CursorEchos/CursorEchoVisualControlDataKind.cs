using System.Windows;
using System.Windows.Media;

using Phx.Components.Native.Drawing;
using Phx.Components.Utils.PointInPolyService;

using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.DrawingVisualStates;
using Phx.Components.UI.RasterViews.Common.Resources;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;

/// <summary>
/// Outlines a range of control data of one kind in the CD area, from a start position and a width,
/// with the height taken from the host's cursor echo band.
/// </summary>
public sealed class CursorEchoVisualControlDataKind : CursorEchoVisualBase
{
    private Rect controlKindRect;

    public CursorEchoVisualControlDataKind(
        DrawingViewCdAreaVisualHost drawingViewCdAreaVisualHost,
        double zoomValue,
        RasterImageControlDataKindEchoModel RasterImageControlDataKindEchoModel)
        : base(drawingViewCdAreaVisualHost, zoomValue)
    {
        StandardFillBrush = Brushes.Transparent;
        StandardPenBrush = Brushes.Blue;
        PenDefaultThickness = 2;

        this.RasterImageControlDataKindEchoModel = RasterImageControlDataKindEchoModel;

        // The rectangle is built before the first draw because Draw only uses the stored
        // rectangle.
        CreateGeometry();
        InitiateDrawing();
    }

    public DrawingViewCdAreaVisualHost DrawingViewCdAreaVisualHost
    {
        get
        {
            // This property is null when the host is not a CD area host, and CreateControlDataRect
            // would then throw.
            return VisualHostBase as DrawingViewCdAreaVisualHost;
        }
    }

    public RasterImageControlDataKindEchoModel RasterImageControlDataKindEchoModel { get; }

    /// <summary>
    /// Used to draw a visual object.
    /// </summary>
    /// <param name="drawingContext">Drawing context.</param>
    /// <param name="fillBrush">
    ///   The brush to fill the geometry.
    /// </param>
    /// <param name="pen">
    ///   The pen to draw the edge of the geometry.
    /// </param>
    public override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        // The control-data rectangle is drawn first so the base drawing lies on top of it.
        drawingContext.DrawRectangle(fillBrush, pen, controlKindRect);
        base.Draw(drawingContext, fillBrush, pen);
    }

    /// <summary>
    /// Sets the vertical position of the control kind rect.
    /// </summary>
    /// <param name="newY">
    ///   New Y position in the new view port.
    /// </param>
    public void SetVerticalPosition(double newY)
    {
        // Only Y changes. X, the width and the height stay as they were when the rectangle was
        // built.
        controlKindRect.Y = newY;
        InitiateDrawing();
    }

    /// <summary>
    /// Creates the geometry.
    /// </summary>
    internal override void CreateGeometry()
    {
        controlKindRect = CreateControlDataRect();
    }

    /// <summary>
    /// Styles the fill brush based on the Phx.Components.UI.RasterViews.Common.DrawingVisualStates.
    /// </summary>
    /// <param name="fillBrush">Fill brush.</param>
    internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
    {
        base.RestyleVisualStateBasedFillBrush(ref fillBrush);

        // Mouse-over clears the fill after the base styling, so hovering never shades the range.
        if (this.DrawingVisualState.IsMouseOver)
           fillBrush = Brushes.Transparent;

    }

    /// <summary>
    /// Creates the control data rect.
    /// </summary>
    /// <returns>
    /// The <see cref="Rect"/>.
    /// </returns>
    private Rect CreateControlDataRect()
    {
        var startPostion = RasterImageControlDataKindEchoModel.StartPosition;
        // The vertical offset is added so the rectangle sits in the same scrolled frame as the
        // cursor echo band.
        var atY = DrawingViewCdAreaVisualHost.CursorEchoRect.Y + DrawingViewCdAreaVisualHost.VerticalOffset;
        var height = DrawingViewCdAreaVisualHost.CursorEchoRect.Height;
        return new Rect(startPostion, atY, RasterImageControlDataKindEchoModel.Width, height);
    }
}
