/*
 * Links a task's IsSelected flag to the mouse hovering over its grid: entering the grid sets the
 * flag to true and leaving sets it to false. This happens only when the grid's DataContext is an
 * ITaskViewModel; any other data context is ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

using Phx.Components.UI.ApplicationService.Services.TransactionManager;

namespace Phx.Components.UI.MainWindow.View.Behaviors
{
    internal class SelectTaskViewModelBehavior : Behavior<Grid>
    {
        protected override void OnAttached()
        {
            this.AssociatedObject.MouseEnter += OnMouseEnter;
            this.AssociatedObject.MouseLeave += OnMouseLeave;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            // Removing the handlers added in OnAttached stops a detached behavior from still
            // changing selection.
            this.AssociatedObject.MouseEnter -= OnMouseEnter;
            this.AssociatedObject.MouseLeave -= OnMouseLeave;
            base.OnDetaching();
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement element && element.DataContext is ITaskViewModel task)
            {
                task.IsSelected = true;
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement element && element.DataContext is ITaskViewModel task)
            {
                task.IsSelected = false;
            }
        }
    }
}
