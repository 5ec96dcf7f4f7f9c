/*
 * Delete echo for a single row. Its geometry is a rectangle one cell high and as wide as the
 * execution area's virtual width, drawn with a red-tinted fill. The "Delete" label appears only
 * when isDrawLabel is true.
 */
using System.Windows;
using System.Windows.Media;

using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.UserControls.ShapeShared.Helpers;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;

public sealed class CursorEchoVisualDeleteRow : CursorEchoVisualDeleteInsertRowBase
{
    public CursorEchoVisualDeleteRow(
        VisualHostBase visualHostBase,
        double zoomValue,
        IDrawing2 drawing2,
        bool isDrawLabel = false)
        : base(visualHostBase, zoomValue, drawing2, isDrawLabel)
    {
        // Overrides the base offset of 3, so the label sits slightly closer to the left edge.
        LabelPositionOffsetX = 2;
        StandardPenBrush = Brushes.DarkRed;
        StandardFillBrush = GeometryHelpers.CreateDrawingDeleteFillBrush((SolidColorBrush)new BrushConverter().ConvertFrom("#20FF0000")!);
        LabelFillBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#A08B0000")!;
        LabelTextBrush = Brushes.White;
        Label = "Delete";

        // The geometry is built and drawn only after all brushes and the label text are set, so
        // the first drawing uses them.
        CreateGeometry();
        InitiateDrawing();
    }

    internal override void CreateGeometry()
    {
        // The rectangle starts at the origin, and the base translate transform moves it onto the
        // row.
        Geometry = new RectangleGeometry(new Rect(0, 0, VisualHostBase.VirtualPanelSizeOfExecutionArea.Width, VisualHostBase.NdAreaCellSize.Height));
    }
}
