using System.Windows;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

#pragma warning disable 67 //PropertyChanged-Event

namespace Phx.Components.UI.FabricView.ViewModels.Modules;

public class MouseHandler : BindingBase
{
    public bool IsXMovementPossible { get; set; } = true;

    public bool IsYMovementPossible { get; set; } = true;

    public bool IsZMovementPossible { get; set; } = true;

    public double ForceFactor { get; set; } = 1;

    public MouseHandler(FabricViewViewModelBase fabricViewViewModel)
    {
        FabricViewViewModel = fabricViewViewModel;
    }

    public bool SnapToRaster { get; set; }

    public int RasterSize { get; set; }

    protected Point lastMousePosition;

    public FabricViewViewModelBase FabricViewViewModel { get; }

    public void UpdateAfterMouseMove(Point pos)
    {
        // Stored in device-independent units; every delta below converts both this and the new
        // position to pixels before subtracting.
        lastMousePosition = pos; // for presentation world

        var xyInPixel = FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(pos); // for CP world

        // The element under the cursor is looked up by pixel position, truncated to whole pixels.
        FabricViewViewModel.KnittingElementInfo = FabricViewViewModel.FabricViewCpp.GetKeAtPixelPosition((int)xyInPixel.X, (int) xyInPixel.Y);
        FabricViewViewModel.UpdateMouseOverState();
        FabricViewViewModel.FabricViewCpp.ResetHighlightStitch();
        FabricViewViewModel.DirectXWrapper.InvalidateCursor();
    }

    public void UpdateAfterMouseLeave()
    {
        FabricViewViewModel.IsMouseOverViewArea = false;
        FabricViewViewModel.FabricViewCpp.ResetCursor();
        FabricViewViewModel.DirectXWrapper.InvalidateCursor();
    }

    public void UpdateAfterMouseEnter()
    {
        FabricViewViewModel.IsMouseOverViewArea = true;
    }

    // not absolute (mouse at x --> start rotation ...)
    public void Rotate(Point pos)
    {
    }

    // translation with mouse.
    public void Translate(Point pos)
    {
        // das ist die neue Mausposition, de lastmousposition muss im View bleiben und werden -die Richtung von aussen!
        var now = FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(pos);

        // das ist die alte Mausposition, die im View 
        var last = FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(lastMousePosition);
        // Only the pixel delta is used; for example, a move from 100.4 to 101.9 gives 1.5,
        // truncated to 1.
        var move = now - last;
        var dx = (int)move.X;
        var dy = (int)move.Y;
        // Sub-pixel moves produce no translation and no redraw.
        if (dx != 0 || dy != 0)
        {
            FabricViewViewModel.FabricViewCpp.Translate(dx, dy);
            FabricViewViewModel.DirectXWrapper.InvalidateAll();
            FabricViewViewModel.TransformationHandler.InvalidateAll();
        }
    }

    public void RotateRelativeAroundCenterXY(Point pos)
    {
        // das ist die neue Mausposition, dei lastmousposition muss im View bleiben und werden -die Richtung von aussen!
        var now = FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(pos);

        // das ist die alte Mausposition, die im View 
        var last = FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(lastMousePosition);
        var move = now - last;
        var dx = (int)move.X;
        var dy = (int)move.Y;

        if (dx != 0 || dy != 0)
        {
            // Rotation receives the current absolute pixel position as well as the delta.
            FabricViewViewModel.TransformationHandler.Rotate(now.X, now.Y, dx, dy);
        }
    }

    public void ZoomByWheel(int delta)
    {
        // Zoom is centred on the last stored mouse position rather than on the view centre.
        var lastPosInPixel = FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(lastMousePosition);

        int centerX = (int)lastPosInPixel.X;
        int centerY = (int)lastPosInPixel.Y;

        if (delta > 0)
        {
            FabricViewViewModel.FabricViewCpp.ZoomIn(centerX, centerY);
        } 
        else if (delta < 0)
        {
            FabricViewViewModel.FabricViewCpp.ZoomOut(centerX, centerY);
        }

        // A delta of zero does nothing and triggers no redraw.
        if (delta != 0)
        {
            FabricViewViewModel.DirectXWrapper.InvalidateAll();
            FabricViewViewModel.TransformationHandler.InvalidateAll();
        }
    }    

    public void MoveKnittingElement(int keIndex, Point pos, KnittingElementMoveDirection direction)
    {
        if (!AccessSecurity.IsRightGranted(SecurityRights.Write))
        {
            return;
        }

        // das ist die neue Mausposition, dei lastmousposition muss im View bleiben und werden -die Richtung von aussen!
        var now = FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(pos);

        // das ist die alte Mausposition, die im View 
        var last = FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(lastMousePosition);
        var move = now - last;
        // ForceFactor scales the pixel delta before truncation; for example, a delta of (3, 1)
        // with factor 0.5 becomes (1.5, 0.5), giving dx = 1 and dy = 0.
        move = move * this.ForceFactor;
        var dx = (int)move.X;
        var dy = (int)move.Y;
        // Z movement is derived from the mean of the X and Y deltas using integer division; for
        // example, dx = 3 and dy = 2 gives dz = 2, and dx = -1 and dy = 0 gives dz = 0.
        var dz = (dx + dy) / 2;

        if (keIndex < 0)
        {
            return;
        }

        // The direction selects which axes survive; any other enum value keeps all three deltas.
        switch (direction)
        {
            case KnittingElementMoveDirection.XY:
                dz = 0;
                break;
            case KnittingElementMoveDirection.X:
                dz = 0;
                dy = 0;
                // move in z-Axes while pulling x --> produce error in pattern..
                break;
            case KnittingElementMoveDirection.Y:
                dx = 0;
                dz = 0;
                // move in z-Axes while pulling x --> produce error in pattern
                break;
            case KnittingElementMoveDirection.Z:
                dx = 0;
                dy = 0;
                break;
        }

        // The per-axis permissions are applied after the direction, so they can zero an axis the
        // direction allowed.
        if (!IsXMovementPossible)
        {
            dx = 0;
        }

        if (!IsYMovementPossible)
        {
            dy = 0;
        }

        if (!IsZMovementPossible)
        {
            dz = 0;
        }

        // The element is moved only when at least one axis remains non-zero, and the move applies
        // the raster settings.
        if (dx != 0 || dy != 0 || dz != 0)
        {
            FabricViewViewModel.FabricViewCpp.MoveKnittingElement(dx, dy, dz, keIndex, SnapToRaster, RasterSize);
            FabricViewViewModel.DirectXWrapper.InvalidateAll();
            FabricViewViewModel.TransformationHandler.InvalidateAll();
        }
    }

    internal (int, int) GetLastMousePosition()
    {
        var lastPosInPixel = FabricViewViewModel.DirectXWrapper.TransformDIUToPixels(lastMousePosition);

        return ((int)lastPosInPixel.X, (int)lastPosInPixel.Y);
    }
}
