using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Input;

namespace KnitExplorer.MainWindow.View.ToolWindow.Behaviors
{
    /// <summary>
    /// Stops a mouse wheel event from being consumed by the first wheel-capable control. When attached, handles the preview
    /// event and raises the wheel event on the associated element, so that it bubbles up the control hierarchy from there.
    /// </summary>
    /// <remarks>
    /// Normally, the mouse wheel event is consumed by the first ListBox or TextBox that the cursor passes
    /// while scrolling. That is exactly what this behavior attempts to prevent.
    /// </remarks>
    public sealed class BubbleMouseWheelEventBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += OnPreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            // Unsubscribing before the base call keeps the handler from outliving the behavior on
            // the element.
            AssociatedObject.PreviewMouseWheel -= OnPreviewMouseWheel;
            base.OnDetaching();
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The original event is marked handled so inner lists or text boxes under the cursor
            // never scroll on it.
            e.Handled = true;

            // A fresh MouseWheel event with the same device, time and delta is raised here so it
            // bubbles to the parents instead.
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent
            };

            AssociatedObject.RaiseEvent(eventArg);
        }
    }
}
