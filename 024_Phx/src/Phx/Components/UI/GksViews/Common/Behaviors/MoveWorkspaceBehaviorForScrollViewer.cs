/*
 * Pans the ScrollViewer by dragging while Left Alt is held. A key-down of Left Alt arms the mode
 * and swaps the view model's DrawingToolCursor to Hand. A left-button press then records the
 * anchor point. Each move with the button still down scrolls the viewer against the pointer's
 * movement, clamped at zero. The next previewed key-up of any key restores the cursor and clears
 * all the flags. The mouse handlers are previewed and mark their events handled, so the content
 * underneath does not see those clicks or drags while the mode is armed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.GksViews.Common.ViewModels;

namespace Phx.Components.UI.GksViews.Common.Behaviors;

public class MoveWorkspaceBehaviorForScrollViewer : BehaviorBase<ScrollViewer>
{
    /// <summary>
    /// Set to true by any move step with a positive X or Y component. ResetMoveAction sets it back
    /// to false.
    /// </summary>
    public bool IsMovingActive { get; set; }

    /// <summary>
    /// True from the Alt key-down until the next key-up. It gates both the left-button press
    /// handler and the move handler.
    /// </summary>
    private bool isKeyboardActionVerified;

    private bool moveActionRequestRightMouseButton;

    private Point startMousePosition;

    /// <summary>
    /// Holds the cursor to restore on reset; null means the cursor was never swapped.
    /// </summary>
    private Cursor? oldCursor;

    public override void AttachEvents()
    {
        base.AttachEvents();
        AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObjectOnPreviewMouseLeftButtonDown;
        AssociatedObject.PreviewMouseMove += AssociatedObjectOnPreviewMouseMove;
        AssociatedObject.KeyDown += AssociatedObjectOnKeyDown;
        AssociatedObject.PreviewKeyUp += AssociatedObjectOnPreviewKeyUp;
    }



    public override void DetachEvents()
    {
        base.DetachEvents();
        AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObjectOnPreviewMouseLeftButtonDown;
        AssociatedObject.PreviewMouseMove -= AssociatedObjectOnPreviewMouseMove;
        AssociatedObject.KeyDown -= AssociatedObjectOnKeyDown;
        AssociatedObject.PreviewKeyUp -= AssociatedObjectOnPreviewKeyUp;
    }

    private void AssociatedObjectOnKeyDown(object sender, KeyEventArgs e)
    {
        // While Alt is down, WPF reports Key.System and puts the real key in SystemKey. Because
        // Modifiers must be exactly Alt, combinations such as Ctrl+Alt do not arm the mode.
        if ((e.Key == Key.System ? e.SystemKey : e.Key) != Key.LeftAlt || Keyboard.Modifiers != ModifierKeys.Alt)
        {
            return;
        }

        e.Handled = true;

        // Holding Alt auto-repeats key-down events. Returning here keeps oldCursor from being
        // overwritten with the Hand cursor that was already set.
        if (isKeyboardActionVerified == true)
        {
            return;
        }

        isKeyboardActionVerified = true;
        ChangeCursorIntoMovingMode();

        e.Handled = true;
    }

    private void ChangeCursorIntoMovingMode()
    {
        if (AssociatedObject.DataContext is GksViewViewModelBase gksViewViewModelBase)
        {
            oldCursor = gksViewViewModelBase.DrawingToolCursor;
            gksViewViewModelBase.DrawingToolCursor = Cursors.Hand;
        }
    }

    /// <summary>
    /// Any key-up ends the mode, not only the release of Alt.
    /// </summary>
    private void AssociatedObjectOnPreviewKeyUp(object sender, KeyEventArgs e)
    {
        if (isKeyboardActionVerified == false)
        {
            return;
        }
        ResetMoveAction();

        e.Handled = true;
    }

    private void AssociatedObjectOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (isKeyboardActionVerified == false)
        {
            return;
        }
        // The anchor is set only while armed, so an ordinary click is left alone.
        startMousePosition = e.GetPosition(AssociatedObject);

        e.Handled = true;
    }

    private void AssociatedObjectOnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        startMousePosition = e.GetPosition(AssociatedObject);
        IsMovingActive = false;
        moveActionRequestRightMouseButton = true;
        ChangeCursorIntoMovingMode();
    }

    private void AssociatedObjectOnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (IsMovingActive)
        {
            e.Handled = true;
        }

        ResetMoveAction();
    }

    private void AssociatedObjectOnPreviewMouseMove(object sender, MouseEventArgs e)
    {
        if (moveActionRequestRightMouseButton == false)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (isKeyboardActionVerified == false)
            {
                return;
            }
        }

        // The anchor moves to the new position after every event, so each step is incremental. For
        // example, going from (100,50) to (130,40) gives a step of (30,-10). A horizontal offset
        // of 200 becomes 170, and a vertical offset of 80 becomes 90.
        var newPosition = e.GetPosition(AssociatedObject);
        var targetOffsetX = newPosition.X - startMousePosition.X;
        var targetOffsetY = newPosition.Y - startMousePosition.Y;
        startMousePosition = newPosition;
        // Only positive steps set the flag, so a drag that moves purely left or up leaves it
        // false.
        if (targetOffsetX > 0 || targetOffsetY > 0)
        {
            IsMovingActive = true;
        }

        var x = AssociatedObject.HorizontalOffset - targetOffsetX;
        var y = AssociatedObject.VerticalOffset - targetOffsetY;
        // Offsets below zero are clamped to 0; nothing here limits the upper end.
        if (x < 0)
        {
            x = 0;
        }

        if (y < 0)
        {
            y = 0;
        }

        AssociatedObject.ScrollToHorizontalOffset(x);
        AssociatedObject.ScrollToVerticalOffset(y);

        e.Handled = true;
    }

    /// <summary>
    /// The cursor is restored only when one was captured. The flags are cleared in either case.
    /// </summary>
    private void ResetMoveAction()
    {
        if (AssociatedObject.DataContext is GksViewViewModelBase gksViewViewModelBase && oldCursor != null)
        {
            gksViewViewModelBase.DrawingToolCursor = oldCursor;
        }

        isKeyboardActionVerified = false;
        moveActionRequestRightMouseButton = false;
        IsMovingActive = false;
        oldCursor = null;
    }
}
