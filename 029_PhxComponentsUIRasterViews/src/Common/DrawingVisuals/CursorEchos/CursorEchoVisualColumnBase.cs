/*
 * Places an echo that spans a column at a column index. The index is first taken from the host's
 * validated mouse column, and each change is multiplied by the cell width to give the horizontal
 * offset. Draw pushes a translate transform before the base geometry is drawn. For the three
 * listed nd-area hosts it then adds a label box and text just right of the cell.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

using Phx.Components.Native.Drawing;
using Phx.Components.Utils.PointInPolyService;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.Common.Extensions;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;

public abstract class CursorEchoVisualColumnBase : CursorEchoVisualWithTransformAdjustmentBase
{
    private int currentActionedColumnIndexPosition;

    protected CursorEchoVisualColumnBase(VisualHostBase visualHostBase, double zoomValue, IDrawing2 drawing2)
        : base(visualHostBase, zoomValue, drawing2)
    {
        // The Y translation starts at the host's vertical offset, so the echo lines up with the
        // scrolled view from its first drawing.
        TranslateTransform = new TranslateTransform(0, VisualHostBase.VerticalOffset);

        CurrentActionedColumnIndexPosition = visualHostBase.CurrentMousePositionInVirtualRowColumnIndex_Validated.X;

        LabelPositionOffsetX = 2;
    }

    public virtual int CurrentActionedColumnIndexPosition
    {
        get
        {
            return currentActionedColumnIndexPosition;
        }

        set
        {
            // An equal value returns early, so setting the same column again causes no reposition
            // or redraw.
            if (currentActionedColumnIndexPosition == value)
            {
                return;
            }

            currentActionedColumnIndexPosition = value;
            SetCursorAtCurrentColumnIndexPosition();
        }
    }

    public void ChangeHeight(double newHeight)
    {
        Refresh();
    }

    public override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        // The transform is pushed before anything is drawn, so the geometry and the label are both
        // shifted by it.
        drawingContext.PushTransform(TranslateTransform);

        base.Draw(drawingContext, fillBrush, pen);

        if (VisualHostBase is DrawingViewNdAreaVisualHost or CaDrawingViewNdExecutionAreaVisualHost or MaDrawingViewNdExecutionAreaVisualHost)
        {
            var labelAtPoint = new Point(VisualHostBase.NdAreaCellSize.Width + LabelPositionOffsetX, 0);

            drawingContext.DrawRectangle(LabelFillBrush, null, LabelRect);

            var text = FormattedText;
            drawingContext.DrawText(
                text,
                labelAtPoint);
        }
    }

    public virtual void SetCursorAtCurrentColumnIndexPosition()
    {
        // For example, column 5 with a cell width of 12 gives an offset of 60.
        var xAxis = CurrentActionedColumnIndexPosition
                    * VisualHostBase.NdAreaCellSize.Width;
        SetHorizontalOffset(xAxis);
    }

    public override void ZoomChanged()
    {
        // The offset is recomputed from the current cell width before the base zoom handling runs.
        SetCursorAtCurrentColumnIndexPosition();
        base.ZoomChanged();
    }

    protected override void CreateLabelRect()
    {
        // The box starts 4 units left of the text and is 8 units wider, leaving 4 units of padding
        // on each side. With a cell width of 12 and an offset of 2, the text starts at x 14 and
        // the box at x 10.
        LabelRect =
            new Rect(VisualHostBase.NdAreaCellSize.Width + LabelPositionOffsetX + -4, 0, FormattedText.Width + 8, FormattedText.Height);
    }
}
