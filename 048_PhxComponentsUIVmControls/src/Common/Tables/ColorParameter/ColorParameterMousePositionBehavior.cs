/*
 * Feeds mouse activity on the attached element to the TableColorParameterControlViewModel in its
 * DataContext: entering shows the crosshair cursor, leaving hides it, and moving stores the
 * pointer position. The DataContext is checked on each event, so a swapped context is picked up,
 * and any other context type turns the events into no-ops.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter;

public class ColorParameterMousePositionBehavior : Behavior<FrameworkElement>
{
    #region Overrides of Behavior

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.MouseMove += AssociatedObjectOnMouseMove;
        AssociatedObject.MouseEnter += AssociatedObjectOnMouseEnter;
        AssociatedObject.MouseLeave += AssociatedObjectOnMouseLeave;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        // Unsubscribing here stops the element from calling into a behavior that has been
        // detached.
        AssociatedObject.MouseMove -= AssociatedObjectOnMouseMove;
        AssociatedObject.MouseEnter -= AssociatedObjectOnMouseEnter;
        AssociatedObject.MouseLeave -= AssociatedObjectOnMouseLeave;
    }

    #endregion

    #region EventHandler

    private void AssociatedObjectOnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
        if (AssociatedObject.DataContext is TableColorParameterControlViewModel viewModel)
        {
            viewModel.IsCrossHairCursorVisible = true;
        }
    }

    private void AssociatedObjectOnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
        if (AssociatedObject.DataContext is TableColorParameterControlViewModel viewModel)
        {
            viewModel.IsCrossHairCursorVisible = false;
        }
    }

    private void AssociatedObjectOnMouseMove(object sender, System.Windows.Input.MouseEventArgs mouseEventArgs)
    {
        // The position is taken relative to the attached element rather than the window, so it is
        // in the element's own coordinates.
        var currentMousePosition = mouseEventArgs.GetPosition(AssociatedObject);

        if (AssociatedObject.DataContext is TableColorParameterControlViewModel viewModel)
        {
            viewModel.CurrentMousePosition = currentMousePosition;
        }
    }

    #endregion
}
