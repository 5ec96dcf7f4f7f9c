/*
 * Pans a ScrollViewer's content by dragging, either with the right mouse button or with the left
 * button while a bare Space key is held. A Space press or a right-button press switches the cursor
 * to a hand and marks panning as requested. Mouse moves then shift the scroll offsets by the
 * pointer delta. Releasing a key during Space panning, or releasing the right button, restores the
 * cursor and clears every flag through ResetMoveAction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Views.Behaviors;

public class MoveWorkspaceBehavior : BehaviorBase<ScrollViewer> 
{
    #region fields

    /// <summary>
    /// Set while Space panning is active. It gates left-button panning and makes KeyDown
    /// auto-repeats return early instead of saving the cursor again.
    /// </summary>
    private bool isKeyboardActionVerified;
    /// <summary>
    /// Set on a right-button press so mouse moves pan without checking the left button or Space.
    /// </summary>
    private bool moveActionRequestRightMouseButton;

    /// <summary>
    /// Cursor in place before panning began, restored on reset.
    /// </summary>
    private Cursor? oldCursor;
    private Point startMousePosition;

    #endregion

    #region Properties

    /// <summary>
    /// Becomes true once a pan moves by a nonzero delta. When it is set, the right-button release
    /// is marked handled, so later handlers on that route do not see it.
    /// </summary>
    public bool movingActive { get; set; }

    #endregion

    #region Methods

    public override void AttachEvents()
    {
        base.AttachEvents();

        AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObjectOnPreviewMouseLeftButtonDown;
        AssociatedObject.PreviewMouseRightButtonDown += AssociatedObjectOnPreviewMouseRightButtonDown;
        AssociatedObject.PreviewMouseRightButtonUp += AssociatedObjectOnPreviewMouseRightButtonUp;
        AssociatedObject.PreviewMouseMove += AssociatedObjectOnPreviewMouseMove;

        AssociatedObject.KeyDown += AssociatedObjectOnKeyDown;
        AssociatedObject.PreviewKeyUp += AssociatedObjectOnPreviewKeyUp;
    }

    public override void DetachEvents()
    {
        base.DetachEvents();

        AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObjectOnPreviewMouseLeftButtonDown;
        AssociatedObject.PreviewMouseRightButtonDown -= AssociatedObjectOnPreviewMouseRightButtonDown;
        AssociatedObject.PreviewMouseRightButtonUp -= AssociatedObjectOnPreviewMouseRightButtonUp;
        AssociatedObject.PreviewMouseMove -= AssociatedObjectOnPreviewMouseMove;

        AssociatedObject.KeyDown -= AssociatedObjectOnKeyDown;
        AssociatedObject.PreviewKeyUp -= AssociatedObjectOnPreviewKeyUp;
    }

    private void AssociatedObjectOnKeyDown(object sender, KeyEventArgs e)
    {
        // Only Space without Shift, Ctrl or Alt starts keyboard panning; other keys pass through
        // unhandled.
        if (e.Key != Key.Space ||
            Keyboard.Modifiers != ModifierKeys.None)
            return;

        // Marked handled also on auto-repeat, so the Space key does not reach other handlers while
        // panning.
        e.Handled = true;

        if (isKeyboardActionVerified)
            return;

        ChangeCursorIntoMovingMode();

        isKeyboardActionVerified = true;
        
        e.Handled = true;
    }

    private void ChangeCursorIntoMovingMode()
    {
        // With Space panning already active, a right press keeps the cursor saved earlier instead
        // of overwriting it with the hand cursor.
        if (isKeyboardActionVerified)
            return;

        oldCursor = AssociatedObject.Cursor;
        AssociatedObject.Cursor = Cursors.Hand;
    }

    private void AssociatedObjectOnPreviewKeyUp(object sender, KeyEventArgs e)
    {
        // Any key released during Space panning ends it, not only Space.
        if (!isKeyboardActionVerified)
            return;

        ResetMoveAction();

        e.Handled = true;
    }

    private void AssociatedObjectOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (!isKeyboardActionVerified)
            return;

        // A left press only sets the anchor; panning happens in the move handler while the button
        // stays down.
        startMousePosition = e.GetPosition(AssociatedObject);

        e.Handled = true;
    }

    private void AssociatedObjectOnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        startMousePosition = e.GetPosition(AssociatedObject);
        // Cleared so that a right click without motion is left unhandled on release.
        movingActive = false;
        moveActionRequestRightMouseButton = true;

        ChangeCursorIntoMovingMode();
    }

    private void AssociatedObjectOnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (movingActive)
            e.Handled = true;

        ResetMoveAction();
    }

    private void AssociatedObjectOnPreviewMouseMove(object sender, MouseEventArgs e)
    {
        // Right-button panning ignores the left button and Space; otherwise both the left button
        // and Space panning must be active.
        if (!moveActionRequestRightMouseButton)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (!isKeyboardActionVerified)
                return;
        }

        var newPosition = e.GetPosition(AssociatedObject);

        double deltaX = newPosition.X - startMousePosition.X;
        double deltaY = newPosition.Y - startMousePosition.Y;

        // The anchor advances on each move, so every delta is measured from the previous event,
        // not from the press point.
        startMousePosition = newPosition;

        // Motion in any direction counts as a drag here.
        if (deltaX != 0 || deltaY != 0)
            movingActive = true;

        // Content follows the pointer: moving 10 px right with HorizontalOffset 100 gives offset
        // 90.
        double deltaOffsetX = AssociatedObject.HorizontalOffset - deltaX;
        double deltaOffsetY = AssociatedObject.VerticalOffset - deltaY;

        // Negative offsets are clamped to 0; upper limits are not checked here.
        if (deltaOffsetX < 0) deltaOffsetX = 0;
        if (deltaOffsetY < 0) deltaOffsetY = 0;

        AssociatedObject.ScrollToHorizontalOffset(deltaOffsetX);
        AssociatedObject.ScrollToVerticalOffset(deltaOffsetY);

        e.Handled = true;
    }

    private void ResetMoveAction()
    {
        // Clears every flag, so one reset ends both Space and right-button panning.
        AssociatedObject.Cursor = oldCursor;
        isKeyboardActionVerified = false;
        moveActionRequestRightMouseButton = false;
        movingActive = false;
        oldCursor = null;
    }

    #endregion
}
