/*
 * Forwards pointer and keyboard input on a framework element to a bound MouseHandler and runs a
 * pan mode on top of it. Enter and leave set IsMouseOverViewArea and notify the handler, a left
 * click calls ClickInView, and both mouse moves and drag-overs report the current position. Pan
 * mode starts when Space is held with no modifiers or the right button is pressed. Both swap the
 * cursor to Hand and remember the previous one. While panning, each mouse move that changes
 * position calls Translate. Releasing a key or the right button calls ResetMoveAction, which
 * restores the cursor and clears the flags.
 */
using Microsoft.Xaml.Behaviors;

using Phx.Components.UI.YcView.ViewModels;

using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.YcView.Common.Behaviors
{
    internal class MouseMoveBehavior : Behavior<FrameworkElement>
    {
        #region Custom dependency properties

        public bool IsMouseOverViewArea
        {
            get => (bool)GetValue(IsMouseOverViewAreaProperty);
            set => SetValue(IsMouseOverViewAreaProperty, value);
        }

        public MouseHandler MouseHandler
        {
            get => (MouseHandler)GetValue(MouseHandlerProperty);
            set => SetValue(MouseHandlerProperty, value);
        }

        #endregion


        public static readonly DependencyProperty MouseHandlerProperty =
            DependencyProperty.Register("MouseHandler", typeof(MouseHandler), typeof(MouseMoveBehavior),
                new PropertyMetadata(null));


        public static readonly DependencyProperty IsMouseOverViewAreaProperty =
            DependencyProperty.Register("IsMouseOverViewArea", typeof(bool), typeof(MouseMoveBehavior), new
                    PropertyMetadata(false));

        /// <summary>
        /// Last pointer position seen, relative to the element; it is seeded by a right-button
        /// press and replaced on every mouse move.
        /// </summary>
        private Point startMousePosition;
        /// <summary>
        /// True while Space-triggered pan mode is active; it also blocks repeated cursor saving
        /// during key auto-repeat.
        /// </summary>
        private bool isKeyboardActionVerified;
        /// <summary>
        /// Cursor to restore when pan mode ends; null when nothing has been saved.
        /// </summary>
        private Cursor oldCursor;

        /// <summary>
        /// Recomputed on every mouse move, so it reflects only the most recent move, not the whole
        /// gesture.
        /// </summary>
        public bool IsMovingActive { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseEnter += AssociatedObjectOnMouseEnter;
            AssociatedObject.MouseMove += AssociatedObjectOnMouseMove;
            AssociatedObject.MouseLeave += AssociatedObjectOnMouseLeave;
            AssociatedObject.DragOver += AssociatedObjectOnDragOver;
            AssociatedObject.KeyDown += AssociatedObjectOnKeyDown;
            AssociatedObject.KeyUp += AssociatedObjectOnKeyUp;
            AssociatedObject.MouseLeftButtonDown += AssociatedObjectOnMouseLeftButtonDown;
            // Preview (tunnelling) events are used so the right button is seen before child
            // elements can handle it.
            AssociatedObject.PreviewMouseRightButtonDown += AssociatedObjectOnMouseRightButtonDown;
            AssociatedObject.PreviewMouseRightButtonUp += AssociatedObjectOnMouseRightButtonUp;
        }



        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseEnter -= AssociatedObjectOnMouseEnter;
            AssociatedObject.MouseMove -= AssociatedObjectOnMouseMove;
            AssociatedObject.MouseLeave -= AssociatedObjectOnMouseLeave;
            AssociatedObject.DragOver -= AssociatedObjectOnDragOver;
            AssociatedObject.KeyDown -= AssociatedObjectOnKeyDown;
            AssociatedObject.KeyUp -= AssociatedObjectOnKeyUp;
            AssociatedObject.MouseLeftButtonDown -= AssociatedObjectOnMouseLeftButtonDown;
            AssociatedObject.PreviewMouseRightButtonDown -= AssociatedObjectOnMouseRightButtonDown;
            AssociatedObject.PreviewMouseRightButtonUp -= AssociatedObjectOnMouseRightButtonUp;
        }

        private void AssociatedObjectOnKeyDown(object sender, KeyEventArgs e)
        {
            // Only a bare Space activates pan mode; Ctrl+Space, Shift+Space and similar
            // combinations are ignored.
            if (e.Key == Key.Space && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Holding Space produces repeated KeyDown events; without this guard a second call
                // would save the Hand cursor as oldCursor, and the original cursor could not be
                // restored.
                if (isKeyboardActionVerified)
                {
                    return;
                }

                isKeyboardActionVerified = true;
                ChangeCursorIntoMovingMode();

            }
        }

        private void ChangeCursorIntoMovingMode()
        {
            oldCursor = AssociatedObject.Cursor;
            AssociatedObject.Cursor = Cursors.Hand;
        }

        private void AssociatedObjectOnKeyUp(object sender, KeyEventArgs e)
        {
            // Any key released after Space activation ends pan mode, not only Space itself.
            if (!isKeyboardActionVerified)
            {
                return;
            }

            ResetMoveAction();

            e.Handled = true;
        }

        private void AssociatedObjectOnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Seeds the reference point so the first move after the press is measured from where
            // the button went down.
            this.startMousePosition = e.GetPosition(this.AssociatedObject);

            this.IsMovingActive = false;

            this.ChangeCursorIntoMovingMode();
        }

        private void AssociatedObjectOnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a press that actually panned is swallowed, so a click without movement still
            // reaches other right-button handlers along the route.
            if (this.IsMovingActive)
            {
                e.Handled = true;
            }

            this.ResetMoveAction();
        }

        private void AssociatedObjectOnMouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOverViewArea = true;
            if (MouseHandler != null)
            {
                MouseHandler.UpdateAfterMouseEnter();
            }
        }

        private void AssociatedObjectOnMouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseOverViewArea = false;
            if (MouseHandler != null)
            {
                MouseHandler.UpdateAfterMouseLeave();
            }
        }

        private void AssociatedObjectOnDragOver(object sender, DragEventArgs e)
        {
            if (MouseHandler != null)
            {
                var mouseCoordinates = e.GetPosition(AssociatedObject);
                MouseHandler.UpdateAfterMouseMove(mouseCoordinates);
            }
        }

        private void AssociatedObjectOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MouseHandler != null)
            {
                MouseHandler.ClickInView();
            }
        }

        private void AssociatedObjectOnMouseMove(object sender, MouseEventArgs e)
        {


            if (MouseHandler != null)
            {
                var mouseCoordinates = e.GetPosition(AssociatedObject);

                // Example: a previous point of (100, 50) and a new point of (103, 50) give dx = 3
                // and dy = 0, which counts as movement.
                var dx = mouseCoordinates.X - startMousePosition.X;
                var dy = mouseCoordinates.Y - startMousePosition.Y;

                startMousePosition = mouseCoordinates;

                // Movement counts as panning only with Space pan mode active, or with the right
                // button alone pressed (left released).
                if ((dx != 0 || dy != 0) &&
                    (isKeyboardActionVerified || (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Pressed)))
                {
                    IsMovingActive = true;
                }
                else
                {
                    IsMovingActive = false;
                }

                // Translate is skipped only when the left button is pressed and the right is
                // released. It receives the absolute position, not dx/dy.
                if ((e.LeftButton != MouseButtonState.Pressed) || (e.RightButton != MouseButtonState.Released))
                {
                    if (IsMovingActive)
                    {
                        MouseHandler.Translate(mouseCoordinates);
                    }
                }

                // Runs after any translation, so the handler always sees the latest position,
                // whether panning or not.
                MouseHandler.UpdateAfterMouseMove(mouseCoordinates);
            }
        }

        private void ResetMoveAction()
        {
            AssociatedObject.Cursor = oldCursor;
            isKeyboardActionVerified = false;
            IsMovingActive = false;
            // After this reset, a release with no preceding save sets the element's Cursor to
            // null, which clears its local cursor.
            oldCursor = null;

        }
    }
}
