/*
 * Turns mouse and keyboard input on the attached element into view navigation and knitting element
 * moves through the bound MouseHandler. A pan mode starts either when Space is held with no
 * modifiers or when the right button is pressed. Both switch the cursor to a hand and end in
 * ResetMoveAction on key up or right button up. Each mouse move is dispatched by priority: a
 * left-only drag moves the knitting element recorded at left button down, an active pan translates
 * the view, and the middle button or Shift+Ctrl rotates it. Enter, leave and drag-over keep
 * IsMouseOverViewArea and the handler's hover state current.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.FabricView.ViewModels.Modules;



namespace Phx.Components.UI.FabricView.Common.Behaviors
{
    

    public class MouseMoveBehavior : Behavior<FrameworkElement>
    {

        #region Private Fields

        /// <summary>
        /// Last pointer position seen. Each move measures its delta from it and then overwrites it,
        /// so deltas are per event and not from the start of the drag.
        /// </summary>
        private Point   startMousePosition;
        /// <summary>
        /// True while a Space pan is held; it stops key auto-repeat from saving the cursor again.
        /// </summary>
        private bool    isKeyboardActionVerified;
        /// <summary>
        /// Cursor shown before the hand cursor; ResetMoveAction puts it back.
        /// </summary>
        private Cursor  oldCursor;
        /// <summary>
        /// KeIndex captured at left button down; -1 means nothing has been captured since the last
        /// reset.
        /// </summary>
        private int     startKeIndex = -1;

        #endregion

        #region Public Fields

        public static readonly DependencyProperty MouseHandlerProperty    = DependencyProperty.Register("MouseHandler", typeof(MouseHandler), typeof(MouseMoveBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty IsMouseOverViewAreaProperty = DependencyProperty.Register("IsMouseOverViewArea", typeof(bool), typeof(MouseMoveBehavior), new PropertyMetadata(false));
        #endregion

        #region Public Properties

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

        
        /// <summary>
        /// Recomputed on every mouse move: true only when the pointer actually moved while a pan
        /// mode applies.
        /// </summary>
        public bool IsMovingActive { get; set; }

        #endregion
        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseEnter += AssociatedObjectOnMouseEnter;
            AssociatedObject.MouseMove  += AssociatedObjectOnMouseMove;
            AssociatedObject.MouseLeave += AssociatedObjectOnMouseLeave;
            AssociatedObject.DragOver   += AssociatedObjectOnDragOver;

            AssociatedObject.KeyDown += AssociatedObjectOnKeyDown;
            AssociatedObject.KeyUp   += AssociatedObjectOnKeyUp;

            AssociatedObject.MouseLeftButtonDown += AssociatedObjectOnMouseLeftButtonDown;

            // Uses Preview events so the start and end of a right-button pan are seen before
            // descendant elements handle them.
            AssociatedObject.PreviewMouseRightButtonDown += AssociatedObjectOnMouseRightButtonDown;
            AssociatedObject.PreviewMouseRightButtonUp   += AssociatedObjectOnMouseRightButtonUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseEnter -= AssociatedObjectOnMouseEnter;
            AssociatedObject.MouseMove  -= AssociatedObjectOnMouseMove;
            AssociatedObject.MouseLeave -= AssociatedObjectOnMouseLeave;
            AssociatedObject.DragOver   -= AssociatedObjectOnDragOver;

            AssociatedObject.KeyDown -= AssociatedObjectOnKeyDown;
            AssociatedObject.KeyUp   -= AssociatedObjectOnKeyUp;

            AssociatedObject.MouseLeftButtonDown -= AssociatedObjectOnMouseLeftButtonDown;

            AssociatedObject.PreviewMouseRightButtonDown -= AssociatedObjectOnMouseRightButtonDown;
            AssociatedObject.PreviewMouseRightButtonUp   -= AssociatedObjectOnMouseRightButtonUp;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The early return on repeated KeyDown events keeps oldCursor from being overwritten by
        /// the hand cursor.
        /// </summary>
        private void AssociatedObjectOnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space && Keyboard.Modifiers == ModifierKeys.None)
            {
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
            oldCursor             = AssociatedObject.Cursor;
            AssociatedObject.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Any key release ends an active Space pan, not only the release of Space.
        /// </summary>
        private void AssociatedObjectOnKeyUp(object sender, KeyEventArgs e)
        {
            if (!isKeyboardActionVerified)
            {
                return;
            }

            ResetMoveAction();
            e.Handled = true;
        }

        private void AssociatedObjectOnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Restarts delta tracking at the press point, so the first move measures from where
            // the right button went down.
            startMousePosition = e.GetPosition(AssociatedObject);
            IsMovingActive     = false;
            ChangeCursorIntoMovingMode();
        }

        private void AssociatedObjectOnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release that ended a real pan is marked handled so later handlers do not treat it
            // as a plain right click.
            if (IsMovingActive)
            {
                e.Handled = true;
            }

            ResetMoveAction();
        }

        private void AssociatedObjectOnMouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOverViewArea = true;
            MouseHandler?.UpdateAfterMouseEnter();
        }

        private void AssociatedObjectOnMouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseOverViewArea = false;
            MouseHandler?.UpdateAfterMouseLeave();
        }

        /// <summary>
        /// During drag-over only the hover position is updated; no moving or rotating happens.
        /// </summary>
        private void AssociatedObjectOnDragOver(object sender, DragEventArgs e)
        {
            if (MouseHandler != null)
            {
                var mousePosition = e.GetPosition(AssociatedObject);
                MouseHandler.UpdateAfterMouseMove(mousePosition);
            }
        }

        private void AssociatedObjectOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MouseHandler != null)
            {
                startKeIndex = MouseHandler.FabricViewViewModel.KnittingElementInfo.KeIndex;
            }
        }

        private void AssociatedObjectOnMouseMove(object sender, MouseEventArgs e)
        {
            if (MouseHandler != null)
            {
                var mousePosition = e.GetPosition(AssociatedObject);
                // For example, moving from (10,20) to (13,20) gives a delta of (3,0), which counts
                // as movement.
                var deltaX        = mousePosition.X - startMousePosition.X;
                var deltaY        = mousePosition.Y - startMousePosition.Y;
                startMousePosition = mousePosition;

                // Panning needs movement plus either the Space mode or the right button pressed
                // alone; pressing both buttons does not pan.
                if ((deltaX != 0 || deltaY != 0) &&
                    (isKeyboardActionVerified || (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Pressed)))
                {
                    IsMovingActive = true;
                }
                else
                {
                    IsMovingActive = false;
                }

                // A left-only drag takes priority over all other actions. Only the left-hand keys
                // choose the axis: Shift alone gives X, Ctrl alone gives Y, both give Z, and
                // neither gives XY.
                if (e.LeftButton == MouseButtonState.Pressed && e.RightButton == MouseButtonState.Released)
                {
                    KnittingElementMoveDirection direction = KnittingElementMoveDirection.XY;
                    if (Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        direction = KnittingElementMoveDirection.X;
                    }
                    else if (!Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        direction = KnittingElementMoveDirection.Y;
                    }
                    else if (Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        direction = KnittingElementMoveDirection.Z;
                    }

                    MouseHandler.MoveKnittingElement(startKeIndex, mousePosition, direction);
                }
                else if (IsMovingActive)
                {
                    MouseHandler.Translate(mousePosition);
                }
                else if (e.MiddleButton == MouseButtonState.Pressed)
                {
                    MouseHandler.RotateRelativeAroundCenterXY(mousePosition);
                }
                else if ( (Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl)) || 
                          (Keyboard.IsKeyDown(Key.RightShift) && Keyboard.IsKeyDown(Key.RightCtrl)) )
                {
                    MouseHandler.RotateRelativeAroundCenterXY(mousePosition);
                }
                
                // The hover update runs after every branch, including when no action applied.
                MouseHandler.UpdateAfterMouseMove(mousePosition);
            }
        }

        /// <summary>
        /// Restores the cursor and clears every piece of move state, including the captured
        /// knitting element index.
        /// </summary>
        private void ResetMoveAction()
        {
            AssociatedObject.Cursor     = oldCursor;
            isKeyboardActionVerified = false;
            IsMovingActive           = false;
            oldCursor                = null;
            startKeIndex             = -1;
        }

        #endregion
    }
}
