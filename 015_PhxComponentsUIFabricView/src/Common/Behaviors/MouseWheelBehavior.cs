/*
 * Maps mouse wheel input on the attached element to zooming or scrolling. Ctrl+wheel passes the
 * raw delta to MouseHandler.ZoomByWheel. Shift+wheel scrolls left or right, and the plain wheel
 * scrolls up or down, through TransformationHandler. The wheel is ignored unless both handlers are
 * bound, even for Ctrl zoom, which uses only MouseHandler.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.FabricView.ViewModels.Modules;



namespace Phx.Components.UI.FabricView.Common.Behaviors
{
    

    public class MouseWheelBehavior : Behavior<FrameworkElement>
    {

        #region Public Fields

        public static readonly DependencyProperty MouseHandlerProperty   = DependencyProperty.Register("MouseHandler", typeof(MouseHandler), typeof(MouseWheelBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty TransformationHandlerProperty = DependencyProperty.Register("TransformationHandler", typeof(TransformationHandler), typeof(MouseWheelBehavior), new PropertyMetadata(null));
        #endregion

        #region Public Properties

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
        #region Protected Methods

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

        #endregion

        #region Private Methods

        private void AssociatedObjectOnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (MouseHandler != null && TransformationHandler != null)
            {
                // Ctrl is checked first, so Ctrl+Shift+wheel zooms instead of scrolling sideways.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    MouseHandler.ZoomByWheel(e.Delta);
                    return;
                }

                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    // Each event gives one large scroll whatever its size: +120 or +240 scrolls
                    // Left once, -120 scrolls Right, and 0 does nothing.
                    if (e.Delta > 0)
                    {
                        TransformationHandler.LargeScrollToDirection(Direction.Left);
                    }
                    else if (e.Delta < 0)
                    {
                        TransformationHandler.LargeScrollToDirection(Direction.Right);
                    }
                }
                else
                {
                    // Same rule on the vertical axis: a positive delta scrolls Up and a negative
                    // delta scrolls Down.
                    if (e.Delta > 0)
                    {
                        TransformationHandler.LargeScrollToDirection(Direction.Up);
                    }
                    else if (e.Delta < 0)
                    {
                        TransformationHandler.LargeScrollToDirection(Direction.Down);
                    }
                }
            }
        }

        #endregion
    }
}
