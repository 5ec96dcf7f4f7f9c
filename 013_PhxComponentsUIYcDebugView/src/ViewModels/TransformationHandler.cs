/*
 * Mirrors the native view's translation and rotation as bindable scroll and rotation properties,
 * and writes user changes back. InvalidateAll pulls scroll ranges and the current translation and
 * rotation from the native side while ignoreScrollingChanges is set, so the setters update
 * bindings without writing back or redrawing. Outside that window, setting ScrollValueX,
 * ScrollValueY, Roll, Pitch or Yaw sends the value to the native view and invalidates the DirectX
 * wrapper. Keyboard scrolling steps by the small or large change and clamps to the current range.
 * Rotation presets call the native side, then redraw and resync.
 */
namespace Phx.Components.UI.YcDebugView.ViewModels;
using System;

using Phx.Components.Infrastructure.Abstractions.UI.Commands;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.YcView.Common.Enums;
using Direction = Phx.Components.UI.YcView.ViewModels.Direction;

public class TransformationHandler : BindingBase
{
    /// <summary>
    /// True only while InvalidateAll copies native values in; it stops the setters from writing
    /// those same values back.
    /// </summary>
    private bool ignoreScrollingChanges;

    private double scrollValueX;
    private double scrollValueY;

    private double minScrollRangeY;
    private double minScrollRangeX;

    private double maxScrollRangeX;
    private double maxScrollRangeY;

    private double largeChangeX;
    private double largeChangeY;
    private double smallChangeX;
    private double smallChangeY;

    private double viewportSizeY;
    private double viewportSizeX;

    /// <summary>
    /// Initializes a new instance of the <see cref="TransformationHandler" /> class.
    /// </summary>
    public TransformationHandler(YcDebugViewViewModel fabricViewViewModel)
    {
        // The ranges start at zero and are replaced by the native values on the first
        // UpdateScrollRanges call.
        this.FabricViewViewModel = fabricViewViewModel;
        this.MinScrollRangeX = 0;
        this.MinScrollRangeY = 0;

        // The command passes its RotationState parameter straight through to
        // RotateToRotationState.
        this.RotateToRotationStateCommand = new ActionCommand<RotationState>(this.OnRotateToRotationStateCommandExecute);
        this.ToggleBacksideHotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.FabricView_ToggleBackside, typeof(IHotkeyConfigurationFabricView));
    }

    public double ViewportSize { get; } = 2;

    public Hotkey ToggleBacksideHotKey { get; }

    public ActionCommand<RotationState> RotateToRotationStateCommand { get; }

    public YcDebugViewViewModel FabricViewViewModel { get; set; }

    public double ScaleFactor { get; set; }

    public int Rotation { get; set; }

    public double ViewportSizeX
    {
        get
        {
            return this.viewportSizeX;
        }

        set
        {
            // A difference not greater than double.Epsilon counts as no change. NaN never passes
            // this test, so assigning NaN is ignored.
            if (Math.Abs(this.ViewportSizeX - value) > double.Epsilon)
            {
                this.viewportSizeX = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public double ViewportSizeY
    {
        get
        {
            return this.viewportSizeY;
        }

        set
        {
            if (Math.Abs(this.ViewportSizeY - value) > double.Epsilon)
            {
                this.viewportSizeY = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public double SmallChangeY
    {
        get
        {
            return this.smallChangeY;
        }

        set
        {
            if (Math.Abs(this.SmallChangeY - value) > double.Epsilon)
            {
                this.smallChangeY = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public double SmallChangeX
    {
        get
        {
            return this.smallChangeX;
        }

        set
        {
            if (Math.Abs(this.SmallChangeX - value) > double.Epsilon)
            {
                this.smallChangeX = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public double LargeChangeY
    {
        get
        {
            return this.largeChangeY;
        }

        set
        {
            if (Math.Abs(this.LargeChangeY - value) > double.Epsilon)
            {
                this.largeChangeY = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public double LargeChangeX
    {
        get
        {
            return this.largeChangeX;
        }

        set
        {
            if (Math.Abs(this.LargeChangeX - value) > double.Epsilon)
            {
                this.largeChangeX = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public double MaxScrollRangeY
    {
        get
        {
            return this.maxScrollRangeY;
        }

        set
        {
            if (Math.Abs(this.MaxScrollRangeY - value) > double.Epsilon)
            {
                this.maxScrollRangeY = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public double MaxScrollRangeX
    {
        get
        {
            return this.maxScrollRangeX;
        }

        set
        {
            if (Math.Abs(this.MaxScrollRangeX - value) > double.Epsilon)
            {
                this.maxScrollRangeX = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public double MinScrollRangeX
    {
        get
        {
            return this.minScrollRangeX;
        }

        set
        {
            if (Math.Abs(this.MinScrollRangeX - value) > double.Epsilon)
            {
                this.minScrollRangeX = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public double MinScrollRangeY
    {
        get
        {
            return this.minScrollRangeY;
        }

        set
        {
            if (Math.Abs(this.MinScrollRangeY - value) > double.Epsilon)
            {
                this.minScrollRangeY = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public double ScrollValueX
    {
        get
        {
            return this.scrollValueX;
        }

        set
        {
            if (Math.Abs(value - this.scrollValueX) > double.Epsilon)
            {
                // The value is stored before UpdateScrollingX runs, because that method reads
                // ScrollValueX to send it to the native view.
                this.scrollValueX = value;
                this.UpdateScrollingX();
                this.OnAutoPropertyChanged();
            }
        }
    }

    public double ScrollValueY
    {
        get
        {
            return this.scrollValueY;
        }

        set
        {
            if (Math.Abs(value - this.scrollValueY) > double.Epsilon)
            {
                this.scrollValueY = value;
                this.UpdateScrollingY();
                this.OnAutoPropertyChanged();
            }
        }
    }

    public void InvalidateAll()
    {
        // Set first, so that UpdateScrollRanges and the property setters below do not write back
        // to the native view.
        this.ignoreScrollingChanges = true;

        // Ranges are refreshed before the values, so bound scrollbars get the new limits before
        // the new positions.
        this.UpdateScrollRanges();

        float displayTranslateX = 0;
        float displayTranslateY = 0;
        float displayRotateX = 0;
        float displayRotateY = 0;
        float displayRotateZ = 0;

        // The native call fills all five values by reference: two translations and three
        // rotations.
        this.FabricViewViewModel.YcDebugViewCpp.GetTranslationValues(ref displayTranslateX, ref displayTranslateY, ref displayRotateX, ref displayRotateY, ref displayRotateZ);

        this.ScrollValueX = displayTranslateX;
        this.ScrollValueY = displayTranslateY;
        // Native X rotation maps to Roll, Y to Pitch and Z to Yaw.
        this.Roll = displayRotateX;
        this.Pitch = displayRotateY;
        this.Yaw = displayRotateZ;

        this.ignoreScrollingChanges = false;
    }

    public double Yaw
    {
        get
        {
            return this.yaw;
        }

        set
        {
            // Any change sends all three angles to the native view through UpdateRotationValues,
            // unless InvalidateAll is running.
            if (Math.Abs(value - this.yaw) > double.Epsilon)
            {
                this.yaw = value;
                this.UpdateRotationValues();
                this.OnAutoPropertyChanged();
            }
        }
    }

    public double Pitch
    {
        get
        {
            return this.pitch;
        }

        set
        {
            if (Math.Abs(value - this.pitch) > double.Epsilon)
            {
                this.pitch = value;
                this.UpdateRotationValues();
                this.OnAutoPropertyChanged();
            }
        }
    }

    public double Roll
    {
        get
        {
            return this.roll;
        }

        set
        {
            if (Math.Abs(value - this.roll) > double.Epsilon)
            {
                this.roll = value;
                this.UpdateRotationValues();
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// These stay false until UpdateScrollRanges first runs, so ScrollToDirection ignores every
    /// direction before then.
    /// </summary>
    private bool canScrollY;
    private bool canScrollX;
    private double pitch;
    private double roll;
    private double yaw;

    public void UpdateScrollRanges()
    {
        float minWidthMm = 0;
        float minHeightMm = 0;
        float maxWidthMm = 0;
        float maxHeightMm = 0;

        // The four values come back in millimetre-named variables and are used directly as scroll
        // range limits.
        this.FabricViewViewModel.YcDebugViewCpp.GetScrollRanges(ref minWidthMm, ref minHeightMm, ref maxWidthMm, ref maxHeightMm);

        var diffx = maxWidthMm - minWidthMm;
        var diffy = maxHeightMm - minHeightMm;
        // An axis is scrollable only when its max exceeds its min; for example, min 0 and max 0
        // disables that axis.
        this.canScrollX = diffx > 0;
        this.canScrollY = diffy > 0;

        this.MinScrollRangeX = minWidthMm;
        this.MaxScrollRangeX = maxWidthMm;
        this.MinScrollRangeY = minHeightMm;
        this.MaxScrollRangeY = maxHeightMm;

        // Step sizes are fixed. The small step is a float literal, so it is stored as about
        // 0.0250000004 rather than exactly 0.025.
        this.LargeChangeX = 0.25;
        this.LargeChangeY = 0.25;
        this.SmallChangeX = 0.025f;
        this.SmallChangeY = 0.025f;
    }

    public void Rotate(double mousePositionX, double mousePositionY, int dx, int dy)
    {
        // Sends the drag deltas to the native rotation, then redraws and resyncs this handler
        // through the view model's reference to it.
        this.FabricViewViewModel.YcDebugViewCpp.Rotate(0, 0, dx, dy);
        this.FabricViewViewModel.DirectXWrapper.InvalidateAll();
        this.FabricViewViewModel.TransformationHandler.InvalidateAll();
    }

    public void RotateToRotationState(RotationState rotationState)
    {
        // Any other RotationState value makes no native call, but the invalidations below still
        // run.
        switch (rotationState)
        {
            case RotationState.Front:
                this.FabricViewViewModel.YcDebugViewCpp.RotateToFrontSide();
                break;

            case RotationState.Back:
                this.FabricViewViewModel.YcDebugViewCpp.RotateToBackSide();
                break;

            case RotationState.LeftSide:
                // LeftSide writes fixed rotation values directly instead of calling a native
                // preset.
                this.FabricViewViewModel.YcDebugViewCpp.SetRotationValues(0, 0.5f, 0);
                break;
        }

        this.FabricViewViewModel.DirectXWrapper.InvalidateAll();
        this.FabricViewViewModel.TransformationHandler.InvalidateAll();
    }

    internal void HandleViewResize(double actualWidth, double actualHeight)
    {
        // Forwards the new size; the wrapper rebuilds its bitmap only when the pixel size changes.
        this.FabricViewViewModel.DirectXWrapper.ResizeDisplay(actualWidth, actualHeight);
    }

    internal void SmallScrollToDirection(Direction direction)
    {
        this.ScrollToDirection(direction, true);
    }

    internal void LargeScrollToDirection(Direction direction)
    {
        this.ScrollToDirection(direction, false);
    }

    private void ScrollToDirection(Direction direction, bool smallChange)
    {
        // A horizontal request on an axis that cannot scroll returns before any value changes; the
        // vertical check below works the same way.
        if (!this.canScrollX)
        {
            if (direction == Direction.Left || direction == Direction.Right)
            {
                return;
            }
        }

        if (!this.canScrollY)
        {
            if (direction == Direction.Up || direction == Direction.Down)
            {
                return;
            }
        }

        // The large step is the default, and the small step replaces it only when smallChange is
        // true.
        var changeY = this.LargeChangeY;
        var changeX = this.LargeChangeX;
        if (smallChange)
        {
            changeY = this.SmallChangeY;
            changeX = this.SmallChangeX;
        }

        switch (direction)
        {
            case Direction.Up:
            {
                // Up increases Y. For example, ScrollValueY 1.0 with the small step and
                // MaxScrollRangeY 1.01 gives about 1.025, which is clamped to 1.01. The setter
                // then pushes that value to the native view.
                var value = this.ScrollValueY + changeY;
                if (value > this.MaxScrollRangeY)
                {
                    value = this.MaxScrollRangeY;
                }

                this.ScrollValueY = value;
                break;
            }

            case Direction.Down:
            {
                // Down decreases Y and is clamped at MinScrollRangeY.
                var value = this.ScrollValueY - changeY;
                if (value < this.MinScrollRangeY)
                {
                    value = this.MinScrollRangeY;
                }

                this.ScrollValueY = value;
                break;
            }

            case Direction.Left:
            {
                // Left decreases X and is clamped at MinScrollRangeX.
                var value = this.ScrollValueX - changeX;
                if (value < this.MinScrollRangeX)
                {
                    value = this.MinScrollRangeX;
                }

                this.ScrollValueX = value;
                break;
            }

            case Direction.Right:
            {
                // Right increases X and is clamped at MaxScrollRangeX.
                var value = this.ScrollValueX + changeX;
                if (value > this.MaxScrollRangeX)
                {
                    value = this.MaxScrollRangeX;
                }

                this.ScrollValueX = value;
                break;
            }
        }
    }

    private void UpdateRotationValues()
    {
        if (this.ignoreScrollingChanges)
        {
            return;
        }
        // The native call receives the angles in the order pitch, yaw, roll, each narrowed to
        // float.
        this.FabricViewViewModel.YcDebugViewCpp.SetRotationValues((float)this.pitch, (float)this.yaw, (float)this.roll);
        this.FabricViewViewModel.DirectXWrapper.InvalidateAll();
    }

    private void UpdateScrollingY()
    {
        if (this.ignoreScrollingChanges)
        {
            return;
        }

        // Narrows to float, sends the Y translation and schedules a full redraw; UpdateScrollingX
        // does the same for X.
        this.FabricViewViewModel.YcDebugViewCpp.SetYTranslation((float)this.ScrollValueY);
        this.FabricViewViewModel.DirectXWrapper.InvalidateAll();
    }

    private void UpdateScrollingX()
    {
        if (this.ignoreScrollingChanges)
        {
            return;
        }

        this.FabricViewViewModel.YcDebugViewCpp.SetXTranslation((float)this.ScrollValueX);
        this.FabricViewViewModel.DirectXWrapper.InvalidateAll();
    }

    private void OnRotateToRotationStateCommandExecute(RotationState rotationState)
    {
        // Command handler; it relies on RotateToRotationState for the native call and the
        // invalidation.
        this.RotateToRotationState(rotationState);
    }
}
