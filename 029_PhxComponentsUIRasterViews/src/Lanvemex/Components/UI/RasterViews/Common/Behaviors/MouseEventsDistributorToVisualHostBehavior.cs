/*
 * Forwards the mouse events of the associated element to one target visual host,
 * HandledVisualHost. The event handlers are hooked up in OnAttached and removed in OnDetaching.
 * Each handler reads HandledVisualHost when the event fires, so switching the target takes effect
 * with the next event and needs no new subscription. A change to either attached host property
 * sets the target back to the drawing host. Most of the events are the tunnelling preview kind, so
 * the target sees them before any descendant of the element can handle them.
 */
using System.Windows;
using System.Windows.Input;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.RasterViews.Common.Behaviors
{
    internal class MouseEventsDistributorToVisualHostBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Shares the change callback with the raster shape property. Setting either one makes the
        /// drawing host the handling host.
        /// </summary>
        public static readonly DependencyProperty AttachedDrawingVisualHostProperty =
            DependencyProperty.Register("AttachedDrawingVisualHost",
                typeof (VisualHostBase), typeof (MouseEventsDistributorToVisualHostBehavior),
                new FrameworkPropertyMetadata(null, PropertyChangedCallback));

        public VisualHostBase AttachedDrawingVisualHost
        {
            get { return (VisualHostBase)GetValue(AttachedDrawingVisualHostProperty); }
            set { SetValue(AttachedDrawingVisualHostProperty, value); }
        }

        /// <summary>
        /// Even when only this property changes, the shared callback still picks the drawing host,
        /// not this one. A derived class has to select the raster host itself.
        /// </summary>
        public static readonly DependencyProperty AttachedRasterShapeVisualHostProperty =
            DependencyProperty.Register("AttachedRasterShapeVisualHost",
                typeof(VisualHostBase), typeof(MouseEventsDistributorToVisualHostBehavior),
                new FrameworkPropertyMetadata(null, PropertyChangedCallback));

        public VisualHostBase AttachedRasterShapeVisualHost
        {
            get { return (VisualHostBase)GetValue(AttachedRasterShapeVisualHostProperty); }
            set { SetValue(AttachedRasterShapeVisualHostProperty, value); }
        }

        /// <summary>
        /// This is a plain property with no change notification. It is set by the callbacks or a
        /// derived class, and a null value means all events are dropped.
        /// </summary>
        public VisualHostBase HandledVisualHost { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Preview events tunnel from the root down, so the target gets them before the
            // element's children process them.
            AssociatedObject.PreviewMouseMove += AssociatedObjectOnPreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObjectOnPreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseRightButtonDown += AssociatedObjectOnPreviewMouseRightButtonDown;
            AssociatedObject.PreviewMouseRightButtonUp += AssociatedObjectOnPreviewMouseRightButtonUp;
            AssociatedObject.PreviewMouseLeftButtonUp += AssociatedObjectOnPreviewMouseLeftButtonUp;
            // Left button release is forwarded twice, once as preview and once as the bubbling
            // event, to separate host methods. The bubbling one arrives only if no descendant
            // marked it handled.
            AssociatedObject.MouseLeftButtonUp += AssociatedObjectOnMouseLeftButtonUp;
            AssociatedObject.MouseLeave += AssociatedObjectOnMouseLeave;      
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseMove -= AssociatedObjectOnPreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObjectOnPreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseRightButtonDown -= AssociatedObjectOnPreviewMouseRightButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObjectOnPreviewMouseLeftButtonUp;
            AssociatedObject.MouseLeftButtonUp -= AssociatedObjectOnMouseLeftButtonUp;
            AssociatedObject.PreviewMouseRightButtonUp -= AssociatedObjectOnPreviewMouseRightButtonUp;
            AssociatedObject.MouseLeave -= AssociatedObjectOnMouseLeave;
        }

        /// <summary>
        /// When the pointer leaves the element, the target clears its highlighting and tooltip so
        /// nothing stale stays on screen.
        /// </summary>
        private void AssociatedObjectOnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            // The target is read once into a local, so the null check and the call always use the
            // same host.
            var visualHostBase = HandledVisualHost;
            if (visualHostBase != null) visualHostBase.ResetHighLightingAndToolTip();
        }

        private void AssociatedObjectOnMouseLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var visualHostBase = HandledVisualHost;
            if (visualHostBase != null) visualHostBase.OnMouseLeftButtonUpFromHost(sender, mouseButtonEventArgs);
        }

        private void AssociatedObjectOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var visualHostBase = HandledVisualHost;
            if (visualHostBase != null) visualHostBase.OnPreviewMouseLeftButtonDownFromHost(sender, mouseButtonEventArgs);
        }

        private void AssociatedObjectOnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var visualHostBase = HandledVisualHost;
            if (visualHostBase != null) visualHostBase.OnPreviewMouseLeftButtonUpFromHost(sender, mouseButtonEventArgs);
        }
        private void AssociatedObjectOnPreviewMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            var visualHostBase = HandledVisualHost;
            if (visualHostBase != null) visualHostBase.OnPreviewMouseMoveFromHost(sender, mouseEventArgs);
        }

        private void AssociatedObjectOnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var visualHostBase = HandledVisualHost;
            if (visualHostBase != null) visualHostBase.OnPreviewMouseRightButtonDownFromHost(sender, mouseButtonEventArgs);
        }

        private void AssociatedObjectOnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var visualHostBase = HandledVisualHost;
            if (visualHostBase != null) visualHostBase.OnPreviewMouseRightButtonUpFromHost(sender, mouseButtonEventArgs);
        }

        /// <summary>
        /// The drawing host is assigned no matter which property changed. A null drawing host
        /// therefore turns forwarding off until another host is assigned.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mouseEventsDistributorToVisualHostBehavior = d as MouseEventsDistributorToVisualHostBehavior;
            if (mouseEventsDistributorToVisualHostBehavior != null)
                mouseEventsDistributorToVisualHostBehavior.HandledVisualHost = mouseEventsDistributorToVisualHostBehavior.AttachedDrawingVisualHost;
        }
    }
}
