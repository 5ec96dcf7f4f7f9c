using System;

using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.YcView.ViewModels;

/// <summary>
/// Keeps the yarn carrier view's scroll values and ranges in step with the native view (written
/// after the debug view's and the fabric view's handlers, which do the same over their own native
/// views). Values read back from the native side are stored with ignoreScrollingChanges set, so
/// they are not pushed back.
/// </summary>
public class TransformationHandler : BindingBase
{
    private bool ignoreScrollingChanges;
    private double scrollValueX;
    private double scrollValueY;
    private double minScrollRangeX;
    private double minScrollRangeY;
    private double maxScrollRangeX;
    private double maxScrollRangeY;

    public TransformationHandler(YcViewViewModel ycViewViewModel)
    {
        YcViewViewModel = ycViewViewModel;
    }

    public YcViewViewModel YcViewViewModel { get; }

    /// <summary>
    /// The part of the scroll range one view shows (as in the sibling views).
    /// </summary>
    public double ViewportSize { get; } = 2;

    /// <summary>
    /// The view's zoom factor: the raw factor the options store and give back to SetZoomFactor when the view is ready.
    /// </summary>
    public double ZoomValue => YcViewViewModel.YcViewCpp.GetZoomFactor();

    /// <summary>
    /// False while the native scroll range on the axis is empty.
    /// </summary>
    public bool CanScrollX { get; private set; }

    public bool CanScrollY { get; private set; }

    /// <summary>
    /// The size of the whole yarn carrier world, as the native view gives it.
    /// </summary>
    public double WorldWidth { get; private set; }

    public double WorldHeight { get; private set; }

    public double MinScrollRangeX
    {
        get => minScrollRangeX;
        set
        {
            if (Math.Abs(minScrollRangeX - value) > double.Epsilon)
            {
                minScrollRangeX = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public double MinScrollRangeY
    {
        get => minScrollRangeY;
        set
        {
            if (Math.Abs(minScrollRangeY - value) > double.Epsilon)
            {
                minScrollRangeY = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public double MaxScrollRangeX
    {
        get => maxScrollRangeX;
        set
        {
            if (Math.Abs(maxScrollRangeX - value) > double.Epsilon)
            {
                maxScrollRangeX = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public double MaxScrollRangeY
    {
        get => maxScrollRangeY;
        set
        {
            if (Math.Abs(maxScrollRangeY - value) > double.Epsilon)
            {
                maxScrollRangeY = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Setting it moves the native view, unless the value was read back from it.
    /// </summary>
    public double ScrollValueX
    {
        get => scrollValueX;
        set
        {
            if (Math.Abs(value - scrollValueX) > double.Epsilon)
            {
                scrollValueX = value;
                if (!ignoreScrollingChanges)
                {
                    YcViewViewModel.YcViewCpp.SetXTranslation((float)value);
                    YcViewViewModel.DirectXWrapper.InvalidateAll();
                    YcViewViewModel.DirectXWrapperOverviewBitmap.InvalidateAll();
                }

                OnAutoPropertyChanged();
            }
        }
    }

    public double ScrollValueY
    {
        get => scrollValueY;
        set
        {
            if (Math.Abs(value - scrollValueY) > double.Epsilon)
            {
                scrollValueY = value;
                if (!ignoreScrollingChanges)
                {
                    YcViewViewModel.YcViewCpp.SetYTranslation((float)value);
                    YcViewViewModel.DirectXWrapper.InvalidateAll();
                    YcViewViewModel.DirectXWrapperOverviewBitmap.InvalidateAll();
                }

                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Reads the world size, the scroll ranges (before the values, so a value never lies outside a
    /// stale range) and the scroll values back from the native view.
    /// </summary>
    public void InvalidateAll()
    {
        ignoreScrollingChanges = true;

        float worldWidth = 0, worldHeight = 0;
        YcViewViewModel.YcViewCpp.GetWorldSize(ref worldWidth, ref worldHeight);
        WorldWidth = worldWidth;
        WorldHeight = worldHeight;

        float minX = 0, minY = 0, maxX = 0, maxY = 0;
        YcViewViewModel.YcViewCpp.GetScrollRanges(ref minX, ref minY, ref maxX, ref maxY);
        CanScrollX = maxX - minX > 0;
        CanScrollY = maxY - minY > 0;
        MinScrollRangeX = minX;
        MaxScrollRangeX = maxX;
        MinScrollRangeY = minY;
        MaxScrollRangeY = maxY;

        float translateX = 0, translateY = 0, rotateX = 0, rotateY = 0, rotateZ = 0;
        YcViewViewModel.YcViewCpp.GetTranslationValues(ref translateX, ref translateY, ref rotateX, ref rotateY, ref rotateZ);
        ScrollValueX = translateX;
        ScrollValueY = translateY;

        ignoreScrollingChanges = false;
    }

    /// <summary>
    /// Rotates by the mouse deltas around the given pixel position, then redraws and reads the
    /// values back.
    /// </summary>
    public void Rotate(double mousePositionX, double mousePositionY, int dx, int dy)
    {
        YcViewViewModel.YcViewCpp.Rotate((int)mousePositionX, (int)mousePositionY, dx, dy);
        YcViewViewModel.DirectXWrapper.InvalidateAll();
        InvalidateAll();
    }

    internal void HandleViewResize(double actualWidth, double actualHeight, bool isOverview)
    {
        if (isOverview)
        {
            YcViewViewModel.DirectXWrapperOverviewBitmap.ResizeDisplay(actualWidth, actualHeight);
        }
        else
        {
            YcViewViewModel.DirectXWrapper.ResizeDisplay(actualWidth, actualHeight);
        }
    }

    internal void SmallScrollToDirection(Direction direction) => ScrollToDirection(direction, 0.025);

    internal void LargeScrollToDirection(Direction direction) => ScrollToDirection(direction, 0.25);

    /// <summary>
    /// Moves by one step on the direction's axis, kept inside the scroll range; an axis that
    /// cannot scroll is left alone (step sizes in the native range's units, as in the siblings).
    /// </summary>
    private void ScrollToDirection(Direction direction, double change)
    {
        switch (direction)
        {
            case Direction.Up when CanScrollY:
                ScrollValueY = Math.Min(ScrollValueY + change, MaxScrollRangeY);
                break;
            case Direction.Down when CanScrollY:
                ScrollValueY = Math.Max(ScrollValueY - change, MinScrollRangeY);
                break;
            case Direction.Left when CanScrollX:
                ScrollValueX = Math.Max(ScrollValueX - change, MinScrollRangeX);
                break;
            case Direction.Right when CanScrollX:
                ScrollValueX = Math.Min(ScrollValueX + change, MaxScrollRangeX);
                break;
        }
    }
}
