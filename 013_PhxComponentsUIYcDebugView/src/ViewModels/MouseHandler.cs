/*
 * Turns mouse input on the debug view into calls on the native view and into redraw requests.
 * Positions arrive in device-independent units and are converted to pixels through the DirectX
 * wrapper, so that wrapper must be initialised first. lastMousePosition is assigned only in
 * UpdateAfterMouseMove. It is the reference point for drag deltas and the center for wheel zoom.
 * Hover changes request a cursor-only redraw. Changes that move the view invalidate both the
 * wrapper and the transformation handler, so scroll and rotation values follow the native state.
 */
namespace Phx.Components.UI.YcDebugView.ViewModels;
using System.Windows;

using Phx.Components.Infrastructure;

public class MouseHandler
{
    /// <summary>
    /// Stored in DIU and converted to pixels whenever it is used.
    /// </summary>
    private Point lastMousePosition;

    public MouseHandler(YcDebugViewViewModel fabricViewViewModel)
    {
        this.FabricViewViewModel = fabricViewViewModel;
    }

    public YcDebugViewViewModel FabricViewViewModel { get; }

    public void UpdateAfterMouseMove(Point pos)
    {
        this.lastMousePosition = pos;
        var currentPosition = FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(pos);

        // Asks the native view which index lies under the pixel, then lets the view model refresh
        // its hover state from that index.
        this.FabricViewViewModel.IndexMouseOver = this.FabricViewViewModel.YcDebugViewCpp.GetIndexAtPixelPosition((int)currentPosition.X, (int)currentPosition.Y);

        this.FabricViewViewModel.UpdateMouseOverState();

        // Clears the highlight and requests only a cursor redraw, which is cheaper than a full
        // render.
        this.FabricViewViewModel.YcDebugViewCpp.ResetHighlightStitch();

        this.FabricViewViewModel.DirectXWrapper.InvalidateCursor();
    }

    public void UpdateAfterMouseLeave()
    {
        this.FabricViewViewModel.IsMouseOverViewArea = false;

        this.FabricViewViewModel.YcDebugViewCpp.ResetCursor();

        this.FabricViewViewModel.DirectXWrapper.InvalidateCursor();
    }

    public void UpdateAfterMouseEnter()
    {
        this.FabricViewViewModel.IsMouseOverViewArea = true;
    }

    public void Rotate(Point pos)
    {
    }

    public void Translate(Point pos)
    {
        var currentPosition = this.FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(pos);
        var lastPosition = this.FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(this.lastMousePosition);

        // The delta is truncated toward zero, so a pixel difference of (2.7, -0.4) becomes (2, 0),
        // and moves under one pixel on both axes do nothing.
        var containerMousePositionDiff = currentPosition - lastPosition;
        var deltaX = (int)containerMousePositionDiff.X;
        var deltaY = (int)containerMousePositionDiff.Y;
        if (deltaX != 0 || deltaY != 0)
        {
            this.FabricViewViewModel.YcDebugViewCpp.Translate(deltaX, deltaY);
            this.FabricViewViewModel.DirectXWrapper.InvalidateAll();
            this.FabricViewViewModel.TransformationHandler.InvalidateAll();
        }
    }

    public void RotateRelativeAroundCenterXY(Point pos)
    {
        var currentPosition = this.FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(pos);
        var lastPosition = this.FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(this.lastMousePosition);

        var containerMousePositionDiff = currentPosition - lastPosition;

        var deltaX = (int)containerMousePositionDiff.X;
        var deltaY = (int)containerMousePositionDiff.Y;

        if (deltaX != 0 || deltaY != 0)
        {
            // The rotation receives the current pixel position together with the truncated deltas.
            this.FabricViewViewModel.TransformationHandler.Rotate(currentPosition.X, currentPosition.Y, deltaX, deltaY);
        }
    }

    /// <summary>
    /// Zooms around the last recorded mouse pixel. Only the sign of delta matters: positive zooms
    /// in, negative zooms out, and zero does nothing.
    /// </summary>
    public void ZoomByWheel(int delta)
    {
        var currentPosition = this.FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(this.lastMousePosition);
        var cPosX = (int)currentPosition.X;
        var cPosY = (int)currentPosition.Y;
        if (delta > 0)
        {
            this.FabricViewViewModel.YcDebugViewCpp.ZoomIn(cPosX, cPosY);
        }
        else if (delta < 0)
        {
            this.FabricViewViewModel.YcDebugViewCpp.ZoomOut(cPosX, cPosY);
        }

        if (delta != 0)
        {
            this.FabricViewViewModel.DirectXWrapper.InvalidateAll();
            this.FabricViewViewModel.TransformationHandler.InvalidateAll();
        }
    }

    public void MoveKnittingElement(int keIndex, Point pos)
    {
        // Returns without any effect if the layout-change right is not granted.
        if (!AccessSecurity.IsRightGranted(SecurityRights.LayoutChange))
        {
            return;
        }

        var currentPosition = this.FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(pos);
        var lastPosition = this.FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(this.lastMousePosition);

        var containerMousePositionDiff = currentPosition - lastPosition;
        var deltaX = (int)containerMousePositionDiff.X;
        var deltaY = (int)containerMousePositionDiff.Y;
        // A negative index means no element, so the method returns before any invalidation.
        if (keIndex < 0)
        {
            return;
        }

        if (deltaX != 0 || deltaY != 0)
        {
            this.FabricViewViewModel.DirectXWrapper.InvalidateAll();
            this.FabricViewViewModel.TransformationHandler.InvalidateAll();
        }
    }

    /// <summary>
    /// Refreshes the hover state and requests a cursor-only redraw at the last recorded position.
    /// </summary>
    public void InvalidToolTip()
    {
        var currentPosition = this.lastMousePosition;
        FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(currentPosition);

        this.FabricViewViewModel.UpdateMouseOverState();

        this.FabricViewViewModel.YcDebugViewCpp.ResetHighlightStitch();

        this.FabricViewViewModel.DirectXWrapper.InvalidateCursor();
    }
}
