using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using KnitExplorer.RepositoryProviderViewModels.Items;
using Microsoft.Xaml.Behaviors;
using Phx.Components.UI.BasicControls.Helpers;

namespace KnitExplorer.MainWindow.View.ToolWindow.Behaviors;

/// <summary>
/// Behavior for the <see cref="ToolWindowNavigationView"/> class.
/// </summary>
public class TreeViewDragBehavior : Behavior<ToolWindowNavigationView>
{
    private bool  canDrag;
    private Point startMousePosition;

    /// <inheritdoc />
    protected override void OnAttached()
    {
        base.OnAttached();

        this.AssociatedObject.PreviewMouseLeftButtonDown += this.OnMouseLeftButtonDown;
        this.AssociatedObject.MouseMove                  += this.OnMouseMove;
        this.AssociatedObject.PreviewMouseLeftButtonUp   += this.OnMouseLeftButtonUp;
    }

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (this.AssociatedObject == null) {
            return;
        }

        this.startMousePosition = e.GetPosition(this.AssociatedObject);

        var treeViewItem = e.OriginalSource as FrameworkElement;

        if (treeViewItem != null) {
            // Get the clicked item
            var context = treeViewItem.FindVisualParent<TreeViewItem>()?.DataContext as RepositoryItemBaseViewModel;

            // When the click is not on a tree item, canDrag keeps its previous value.
            if (context != null) {
                // Check the is allowed to drag
                var directoryItem = context as RepositoryDirectoryViewModel;
                // Only subdirectories and non-directory items may be dragged, so a top-level
                // directory cannot be moved out of its place.
                this.canDrag = directoryItem?.IsSubDirectory ?? true;
            }
        }
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed) {
            // Check the is allowed to drag
            if (!this.canDrag) {
                return;
            }

            // Get the position of the mouse.
            var mousePosition = e.GetPosition(this.AssociatedObject);

            // Get the difference between last position and current position
            var diff = mousePosition - this.startMousePosition;

            // If it is small difference in mouse position, we will skip this drag event
            if (diff.LengthSquared > -3 && diff.LengthSquared < 3) {
                return;
            }

            // Get the DragSource
            var dragSource = e.OriginalSource as FrameworkElement;

            // Check if DragSource is not null
            if (dragSource != null) {
                // Get the clicked TreeViewItem
                var treeViewItem = dragSource.FindVisualParent<TreeViewItem>();

                // Get the clicked item
                var context = treeViewItem?.DataContext as RepositoryItemBaseViewModel;

                // Check if the context is not null
                if (context != null) {
                    // Set the data into DataPackage
                    this.AssociatedObject.DragAndDrop.DragAndDropData("RepositoryId", context.ItemId);

                    // Start the drag & drop operation
                    this.AssociatedObject.DragAndDrop.HandlePreviewMouseMove(
                        treeViewItem,
                        e,
                        DragDropEffects.Link | DragDropEffects.Copy | DragDropEffects.Move);
                }
            }
        }
    }

    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (!this.canDrag) {
            return;
        }

        // Releasing the button ends drag permission until the next press on a draggable item.
        this.canDrag = false;
    }

    /// <inheritdoc />
    protected override void OnDetaching()
    {
        this.AssociatedObject.PreviewMouseLeftButtonDown -= this.OnMouseLeftButtonDown;
        this.AssociatedObject.MouseMove                  -= this.OnMouseMove;
        this.AssociatedObject.PreviewMouseLeftButtonUp   -= this.OnMouseLeftButtonUp;
        base.OnDetaching();
    }
}
