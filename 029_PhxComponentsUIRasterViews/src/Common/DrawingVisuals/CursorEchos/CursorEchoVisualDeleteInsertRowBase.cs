/*
 * Base for echoes that span a row during delete or insert. The row index starts at the host's
 * validated mouse row, and each change moves the echo vertically, with rows counted up from the
 * bottom of the execution area. The horizontal position follows the host's horizontal offset and
 * is clamped at 0 in the nd area. When IsDrawLabel is true, Draw places a label box and text above
 * the row.
 */
using System.Windows;
using System.Windows.Media;

using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.Native.Drawing;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;

public abstract class CursorEchoVisualDeleteInsertRowBase : CursorEchoVisualWithTransformAdjustmentBase
{
    private int rowIndexPosition;

    protected CursorEchoVisualDeleteInsertRowBase(
        VisualHostBase visualHostBase,
        double zoomValue,
        IDrawing2 drawing2,
        bool isDrawLabel)
        : base(visualHostBase, zoomValue, drawing2)
    {
        IsDrawLabel = isDrawLabel;
        // X starts at the host's horizontal offset, and Y is left at 0 because the row placement
        // below supplies the vertical position.
        TranslateTransform = new TranslateTransform(visualHostBase.HorizontalOffset, 0);

        // The row is stored and the echo is placed on the validated mouse row.
        rowIndexPosition = visualHostBase.CurrentMousePositionInVirtualRowColumnIndex_Validated.Y;
        // The field is assigned directly and the placement is called explicitly. Going through the
        // property would skip placement whenever the mouse row equals the default value of 0.
        SetCursorAtCurrentRowIndexPosition();

        LabelPositionOffsetX = 3;

        // This is a virtual call, so the clamping override below already applies during
        // construction.
        SetHorizontalOffset(visualHostBase.HorizontalOffset);
    }

    protected bool IsDrawLabel { get; }

    public int RowIndexPosition
    {
        get
        {
            return rowIndexPosition;
        }

        set
        {
            if (rowIndexPosition == value)
            {
                return;
            }

            rowIndexPosition = value;
            SetCursorAtCurrentRowIndexPosition();
        }
    }

    public void ChangeWidth(double newWidth)
    {
        Refresh();
    }

    public override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        // Without a geometry nothing is drawn, including the label.
        if (Geometry == null)
        {
            return;
        }

        drawingContext.PushTransform(TranslateTransform);

        base.Draw(drawingContext, fillBrush, pen);

        if (IsDrawLabel)
        {
            drawingContext.DrawRectangle(LabelFillBrush, null, LabelRect);

            // The text sits above the echo's top edge: at a text height of 12, it starts at y -15.
            var labelAtPoint = new Point(LabelPositionOffsetX, 0 - FormattedText.Height - 3);
            drawingContext.DrawText(
                FormattedText,
                labelAtPoint);
        }
    }

    public virtual void SetCursorAtCurrentRowIndexPosition()
    {
        // The row offset is measured from the bottom of the panel. With a panel height of 200 and
        // a cell height of 10, row 0 gives 190 and row 19 gives 0.
        var virtualVerticalOffset = VisualHostBase.VirtualPanelSizeOfExecutionArea.Height
                                    - (rowIndexPosition + 1) * VisualHostBase.NdAreaCellSize.Height;
        SetVerticalOffset(virtualVerticalOffset);
    }

    public override void SetHorizontalOffset(double transformX)
    {
        // In the nd area a negative offset becomes 0, so the echo never starts left of the area's
        // origin. Other hosts take the value unchanged.
        if (VisualHostBase is DrawingViewNdAreaVisualHost)
        {
            if (transformX < 0)
            {
                TranslateTransform.X = 0;
            }
            else
            {
                TranslateTransform.X = transformX - 0;
            }
        }
        else
        {
            TranslateTransform.X = transformX;
        }

        // Redraws after every call, including when X did not change.
        InitiateDrawing();
    }

    public override void ZoomChanged()
    {
        // Recomputes the vertical position from the current cell height before the base zoom
        // handling runs.
        SetCursorAtCurrentRowIndexPosition();
        base.ZoomChanged();
    }

    protected override void CreateLabelRect()
    {
        // The box is 8 units wider than the text and 4 units left of it. Its top is at minus the
        // text height minus 4, one unit above the text.
        LabelRect = new Rect(LabelPositionOffsetX - 4, 0 - FormattedText.Height - 4, FormattedText.Width + 8, FormattedText.Height);
    }
}
