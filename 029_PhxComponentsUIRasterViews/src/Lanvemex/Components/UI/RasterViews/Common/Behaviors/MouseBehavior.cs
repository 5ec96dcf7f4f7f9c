/*
 * Publishes the pointer position over the associated element through the bindable MouseX and
 * MouseY properties. It also passes each preview mouse move on to the element's
 * RasterViewViewModel data context. The handler is hooked up in OnAttached and removed in
 * OnDetaching.
 */
using System.Windows;
using Phx.Components.UI.RasterViews.ViewModels;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.RasterViews.Common.Behaviors
{
    internal class MouseBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// The value stays 0.0 until the first mouse move over the element.
        /// </summary>
        public static readonly DependencyProperty MouseXProperty =
            DependencyProperty.Register("MouseX", typeof(double), typeof(MouseBehavior), new PropertyMetadata(0.0));

        public static readonly DependencyProperty MouseYProperty =
            DependencyProperty.Register("MouseY", typeof(double), typeof(MouseBehavior), new PropertyMetadata(0.0));

        public double MouseX
        {
            get { return (double)GetValue(MouseXProperty); }
            set { SetValue(MouseXProperty, value); }
        }

        public double MouseY
        {
            get { return (double)GetValue(MouseYProperty); }
            set { SetValue(MouseYProperty, value); }
        }

        private void AssociatedObjectOnPreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs mouseEventArgs)
        {
            // The position is measured against the associated element, not the sender, so (0,0) is
            // that element's top-left corner even when a child raised the event.
            Point position = mouseEventArgs.GetPosition(AssociatedObject);
            MouseX = position.X;
            MouseY = position.Y;
            // If the data context is not a RasterViewViewModel, the coordinates are still updated
            // and only the forwarding is skipped.
            var rasterViewViewModel = AssociatedObject.DataContext as RasterViewViewModel;
            rasterViewViewModel?.OnPreviewMouseMove(AssociatedObject, sender, mouseEventArgs);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseMove += AssociatedObjectOnPreviewMouseMove;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseMove -= AssociatedObjectOnPreviewMouseMove;
        }
    }
}
