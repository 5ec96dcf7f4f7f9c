/*
 * Turns mouse-wheel events on an element into zoom or scroll commands, and needs both MouseHandler
 * and TransformationHandler bound before it acts. Ctrl takes precedence and passes the raw wheel
 * delta to ZoomByWheel. Shift maps the wheel to a horizontal large scroll. A plain wheel maps to a
 * vertical large scroll. Each scroll event moves one step in a direction chosen only by the sign
 * of the delta, whatever its size. A zero delta does nothing.
 */
using Microsoft.Xaml.Behaviors;

using Phx.Components.UI.YcView.ViewModels;

using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.YcView.Common.Behaviors
{
    internal class MouseWheelBehavior : Behavior<FrameworkElement>
    {
        #region Custom dependency properties

        public MouseHandler MouseHandler
        {
            get => (MouseHandler)GetValue(MouseHandlerProperty);
            set => SetValue(MouseHandlerProperty, value);
        }

        public TransformationHandler TransformationHandler
        {
            get => (TransformationHandler)GetValue(TransformationHandlerProperty);
            set => SetValue(TransformationHandlerProperty, value);
        }

        #endregion


        public static readonly DependencyProperty MouseHandlerProperty =
            DependencyProperty.Register("MouseHandler", typeof(MouseHandler), typeof(MouseWheelBehavior),
                new PropertyMetadata(null));


        public static readonly DependencyProperty TransformationHandlerProperty =
            DependencyProperty.Register("TransformationHandler", typeof(TransformationHandler),
                typeof(MouseWheelBehavior), new PropertyMetadata(null));


        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseWheel += AssociatedObjectOnMouseWheel;
        }


        protected override void OnDetaching()
        {
            AssociatedObject.MouseWheel -= AssociatedObjectOnMouseWheel;
            base.OnDetaching();
        }


        private void AssociatedObjectOnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // If either handler is unbound, the event is ignored entirely, including zooming,
            // which needs only MouseHandler.
            if (MouseHandler != null && TransformationHandler != null)
            {
                // Either Ctrl key wins over Shift, so Ctrl+Shift+wheel zooms.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    // Unlike the scroll branches, the delta's magnitude is passed on here, so zoom
                    // steps can scale with wheel speed.
                    MouseHandler.ZoomByWheel(e.Delta);
                    return;
                }

                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    // Wheel forward (positive delta, e.g. 120) scrolls left and wheel backward
                    // scrolls right.
                    if (e.Delta > 0)
                    {
                        TransformationHandler.LargeScrollToDirection(Direction.Left);
                        return;
                    }

                    if (e.Delta < 0)
                    {
                        TransformationHandler.LargeScrollToDirection(Direction.Right);
                    }

                    return;
                }

                // Without modifiers, wheel forward scrolls up and wheel backward scrolls down.
                if (e.Delta > 0)
                {
                    TransformationHandler.LargeScrollToDirection(Direction.Up);
                    return;
                }

                if (e.Delta < 0)
                {
                    TransformationHandler.LargeScrollToDirection(Direction.Down);
                }
            }
        }
    }
}
