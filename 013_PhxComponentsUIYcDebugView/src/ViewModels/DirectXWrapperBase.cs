/*
 * Holds the debug view's timing text as bindable properties and defines the rendering contract
 * that a concrete wrapper implements. InitView is expected first, since it supplies the
 * point-to-pixel function and the initial size. ResizeDisplay, the two invalidation methods and
 * TransformDIUToPixels then drive redraws and coordinate conversion. Cleanup ends the lifecycle.
 * Each string setter raises a change notification only when the new value differs from the stored
 * one.
 */
namespace Phx.Components.UI.YcDebugView.ViewModels;

using System;
using System.Windows;

using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Abstractions.UI.Commands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.YcView.Common.Behaviors;

public abstract class DirectXWrapperBase : BindingBase, IDirectXWrapper, ICleanup
{
    private string renderTimingInfos;
    private string startupTimingInfos;
    private string distortionTimingInformation;

    public string RenderTimingInfos
    {
        get
        {
            return this.renderTimingInfos;
        }

        set
        {
            // Compares with string inequality, so assigning an equal string raises no
            // notification.
            if (this.RenderTimingInfos != value)
            {
                this.renderTimingInfos = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public string StartupTimingInfos
    {
        get
        {
            return this.startupTimingInfos;
        }

        set
        {
            if (this.StartupTimingInfos != value)
            {
                this.startupTimingInfos = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public string DistortionTimingInformation
    {
        get
        {
            return this.distortionTimingInformation;
        }

        set
        {
            if (this.DistortionTimingInformation != value)
            {
                this.distortionTimingInformation = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Only derived classes set this, once the native display has been started.
    /// </summary>
    public bool IsViewInitialized { get; protected set; }

    public double ActualViewWidth { get; protected set; }

    public double ActualViewHeight { get; protected set; }

    internal abstract void ResizeDisplay(double actualWidth, double actualHeight);

    internal abstract void InvalidateAll();

    internal abstract void InvalidateCursor();

    /// <summary>
    /// Converts a device-independent point to device pixels; a derived class may require InitView
    /// to have run first.
    /// </summary>
    internal abstract Point TransformDIUToPixels(Point p);

    public abstract void InitView(Func<Point, Point> pointToScreenFunction, double actualWidth, double actualHeight);

    public abstract void Cleanup();
}
