/*
 * Draws panning indicator icons over an element while the mouse pans it: the start icon sits at
 * StartPosition, and a second icon shows the direction toward CurrentMousePosition. The owning
 * code sets StartPosition, CurrentMousePosition and IsMousePanning, and each change asks WPF to
 * redraw. Reset clears all three so nothing is drawn. The default point (0,0) counts as "not set"
 * for both positions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Images.Resources;

#nullable enable
namespace Phx.Components.UI.BasicControls.Behavior;

internal class MousePanningAdorner : Adorner
{
    private Point currentMousePosition;

    private Rect imageRect;

    private bool isMousePanning;

    private Point startPosition;

    internal MousePanningAdorner(UIElement adornedElement, Point startPosition)
        : base(adornedElement)
    {
        // Lets mouse input pass through the overlay to the element below it.
        IsHitTestVisible = false;
        StartPosition    = startPosition;

        // The rectangle's size is fixed here from the start icon; later renders only move its X
        // and Y.
        imageRect = new Rect(new Size(ImageResources.PanningStart.PixelWidth, ImageResources.PanningStart.PixelHeight));
    }

    internal Point CurrentMousePosition
    {
        get => this.currentMousePosition;
        set
        {
            // Skips the redraw when the position has not changed, since this setter may run on
            // every mouse move.
            if (this.currentMousePosition == value)
            {
                return;
            }

            this.currentMousePosition = value;
            InvalidateVisual();
        }
    }

    internal bool IsMousePanning
    {
        get => this.isMousePanning;
        set
        {
            this.isMousePanning = value;
            InvalidateVisual();
        }
    }

    internal bool IsPreventHorizontalPanning { get; set; }

    internal bool IsPreventVerticalPanning { get; set; }

    internal Point StartPosition
    {
        get => this.startPosition;
        set
        {
            this.startPosition = value;
            InvalidateVisual();
        }
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        if (!IsMousePanning)
        {
            return;
        }

        // A start point of exactly (0,0) is treated as unset, so no start icon is drawn there.
        if (StartPosition != default)
        {
            var startImage = ImageResources.PanningStart;

            this.imageRect.X = StartPosition.X - startImage.PixelWidth  / 2.0;
            this.imageRect.Y = StartPosition.Y - startImage.PixelHeight / 2.0;

            drawingContext.DrawImage(startImage, this.imageRect);
        }

        if (CurrentMousePosition == default)
        {
            return;
        }

        // Screen Y grows downward, so Y > 0 means below the start. For example, start (100,100)
        // and current (130,90) give (30,-10), which picks PanningTopRight.
        var direction = CurrentMousePosition - StartPosition;
        var current   = (BitmapImage?)null;

        if (IsPreventHorizontalPanning && IsPreventVerticalPanning)
        {
            current = ImageResources.PanningCenter;
        }
        else if (IsPreventHorizontalPanning)
        {
            // A zero offset on the allowed axis counts as upward here.
            current = direction.Y > 0 ? ImageResources.PanningBottom : ImageResources.PanningTop;
        }
        else if (IsPreventVerticalPanning)
        {
            current = direction.X > 0 ? ImageResources.PanningRight : ImageResources.PanningLeft;
        }
        else
        {
            // A zero X offset falls into the left branch.
            if (direction.X > 0)
            {
                current = direction.Y > 0 ? ImageResources.PanningBottomRight : ImageResources.PanningTopRight;
            }
            else
            {
                current = direction.Y > 0 ? ImageResources.PanningBottomLeft : ImageResources.PanningTopLeft;
            }
        }

        if (current != null)
        {
            // The direction icon is centred on the start point, not on the mouse, and drawn over
            // the start icon.
            this.imageRect.X = StartPosition.X - current.PixelWidth  / 2.0;
            this.imageRect.Y = StartPosition.Y - current.PixelHeight / 2.0;

            drawingContext.DrawImage(current, this.imageRect);
        }
    }

    /// <summary>
    /// Each setter redraws, so a reset can trigger up to three invalidations; the final render
    /// draws nothing because IsMousePanning is false.
    /// </summary>
    internal void Reset()
    {
        StartPosition       = default;
        CurrentMousePosition = default;
        IsMousePanning      = false;
    }
}
