/*
 * Abstract base for the wrappers that size a WriteableBitmap to the view in pixels and have the
 * native view render into it. It holds the view size and the initialized flag. It declares the
 * resize, invalidation, coordinate-transform and lifetime operations each wrapper implements.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.YcView.Common.Behaviors;

namespace Phx.Components.UI.YcView.ViewModels
{
    public abstract class DirectXWrapperBase : BindingBase, IDirectXWrapper, ICleanup
    {
        /// <summary>
        /// Subclasses set this once the first bitmap is created; a resize that arrives earlier is
        /// handled as initial setup.
        /// </summary>
        public bool IsViewInitialized { get; protected set; }

        public double ActualViewWidth { get; protected set; }

        public double ActualViewHeight { get; protected set; }

        internal abstract void ResizeDisplay(double actualWidth, double actualHeight);

        internal abstract void InvalidateAll();

        internal abstract void InvalidateCursor();

        internal abstract Point TransformDIUToPixels(Point p);

        /// <summary>
        /// The function maps device-independent view coordinates to pixels; implementations keep it
        /// for TransformDIUToPixels, which throws until InitView has supplied it.
        /// </summary>
        public abstract void InitView(Func<Point, Point> pointToScreenFunction, double actualWidth, double actualHeight);

        public abstract void Cleanup();
    }
}
