/*
 * Collapses a GridView column when its header becomes invisible and restores it when the header is
 * shown again, by setting the column's width each time the header's IsVisible changes.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace KnitExplorer.MainWindow.View.ToolWindow.Behaviors;

/// <summary>
/// Behaviors for <see cref="GridViewColumn"/>.
/// </summary>
public class GridViewColumnVisibilityBehavior : Behavior<GridViewColumnHeader>
{
    /// <inheritdoc />
    protected override void OnAttached()
    {
        base.OnAttached();
        this.AssociatedObject.IsVisibleChanged += this.AssociatedObject_IsVisibleChanged;
    }

    private void AssociatedObject_IsVisibleChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is bool isVisible) {
            // NaN makes the column size to its content again; 0 hides it.
            this.AssociatedObject.Column.Width = isVisible ? double.NaN : 0;
        }
    }

    /// <inheritdoc />
    protected override void OnDetaching()
    {
        this.AssociatedObject.IsVisibleChanged -= this.AssociatedObject_IsVisibleChanged;
        base.OnDetaching();
    }
}
