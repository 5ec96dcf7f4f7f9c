/*
 * Delete echo for a single column. Its geometry is a rectangle one cell wide that covers the full
 * virtual height of the execution area. It has a red-tinted fill and is labelled "Delete" in white
 * text on a dark red box.
 */
using System.Windows;
using System.Windows.Media;

using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.Helpers;

using Phx.Components.Native.Drawing;
using Phx.Components.UI.UserControls.ShapeShared.Helpers;


namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;

public class CursorEchoVisualDeleteColumn : CursorEchoVisualColumnBase
{
    public CursorEchoVisualDeleteColumn(VisualHostBase visualHostBase, double zoomValue, IDrawing2 drawing2)
           : base(visualHostBase, zoomValue, drawing2)
    {
        StandardPenBrush = Brushes.DarkRed;
        StandardFillBrush = GeometryHelpers.CreateDrawingDeleteFillBrush((SolidColorBrush)new BrushConverter().ConvertFrom("#20FF0000")!);

        LabelFillBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#A08B0000")!;

        LabelTextBrush = Brushes.White;

        // The offset replaces the base value of 2, which moves both the label and its box further
        // right of the cell.
        LabelPositionOffsetX = 8;

        // Refresh is called last, so it runs with the brushes, label colours and offset set above.
        Refresh();
    }

    internal override void CreateGeometry()
    {
        Geometry = new RectangleGeometry(
                   new Rect(
                   0,
                   0,
                   VisualHostBase.NdAreaCellSize.Width,
                   this.VisualHostBase.VirtualPanelSizeOfExecutionArea.Height));
        this.Label = "Delete";
    }

}
