/*
 * Reacts to any mouse button press in a tree whose data context is a RepositoryDirectoryViewModel:
 * it turns off an active search and marks the pressed item as the selected tree item. It listens
 * on the tunneling PreviewMouseDown, so it runs before the tree's own handling of the press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using KnitExplorer.RepositoryProviderViewModels.Items;
using Microsoft.Xaml.Behaviors;

namespace KnitExplorer.MainWindow.View.ToolWindow.Behaviors;

/// <summary>
/// Behavior for the <see cref="TreeView"/> class.
/// </summary>
public class TreeViewSelectionBehavior : Behavior<TreeView>
{
    /// <inheritdoc />
    protected override void OnAttached()
    {
        base.OnAttached();
        this.AssociatedObject.PreviewMouseDown += this.OnPreviewMouseButtonDown;
    }

    private void OnPreviewMouseButtonDown(object sender, MouseButtonEventArgs eventArgs)
    {
        var directoryViewModel = this.AssociatedObject.DataContext as RepositoryDirectoryViewModel;

        if (directoryViewModel is null) {
            return;
        }

        var source = eventArgs.OriginalSource as FrameworkElement;

        if (source is not null) {
            // The search ends on any press inside the tree, even one that does not land on an
            // item.
            if (directoryViewModel.ProviderViewModel.SearchOptions.IsSearchActive) {
                directoryViewModel.ProviderViewModel.SearchOptions.IsSearchActive = false;
            }

            if (source.DataContext is RepositoryTreeViewItemBaseViewModel item) {
                item.IsSelectedTreeViewItem = true;
            }
        }
    }

    /// <inheritdoc />
    protected override void OnDetaching()
    {
        this.AssociatedObject.PreviewMouseDown -= this.OnPreviewMouseButtonDown;
        base.OnDetaching();
    }
}
