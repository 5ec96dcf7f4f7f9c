/*
 * Saves and restores the column order of a ListView whose view is a GridView. Each column is
 * identified by its header's Tag, parsed as a SortPropertyType. On the first Loaded, the list
 * stored in the data context's provider view model is applied by moving columns, and afterwards
 * every user move rewrites that list. The columnOrderLoaded flag keeps these two steps apart:
 * moves made while restoring are not written back, and a later Loaded does not restore again.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using KnitExplorer.MainWindow.ViewModel.ToolWindow;
using Microsoft.Xaml.Behaviors;
using Phx.Components.Data.Repository;

namespace KnitExplorer.MainWindow.View.ToolWindow.Behaviors;

/// <summary>
/// Behaviors for <see cref="GridViewColumn"/>.
/// </summary>
public class GridViewColumnMoveBehavior : Behavior<ListView>
{
    /// <summary>
    /// Taken from the ListView's View when the behavior attaches; it is null if the view is not a
    /// GridView, and then no column work is done.
    /// </summary>
    private GridView gridView;
    /// <summary>
    /// Stays false until LoadColumnOrder reaches its end, which needs a ToolWindowElementViewModel
    /// as the data context; until then column moves are not recorded and each Loaded tries the
    /// restore again.
    /// </summary>
    private bool     columnOrderLoaded;

    /// <inheritdoc />
    protected override void OnAttached()
    {
        base.OnAttached();

        this.gridView = this.AssociatedObject.View as GridView;
        this.AssociatedObject.Loaded += this.AssociatedObjectOnLoaded;

        if (this.gridView?.Columns != null) {
            this.gridView.Columns.CollectionChanged += this.OnColumnsCollectionChanged;
        }
    }

    /// <inheritdoc />
    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (this.gridView?.Columns != null) {
            this.gridView.Columns.CollectionChanged -= this.OnColumnsCollectionChanged;
            this.AssociatedObject.Loaded            -= this.AssociatedObjectOnLoaded;
        }
    }

    private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs eventArgs)
    {
        // Restoring runs only once per attached behavior; later Loaded events return here.
        if (this.columnOrderLoaded) {
            return;
        }

        this.LoadColumnOrder();
    }

    private void OnColumnsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs eventArgs)
    {
        if (this.gridView?.Columns == null || !this.columnOrderLoaded) {
            return;
        }

        // Only Move actions rewrite the stored order; adding or removing columns leaves it as it
        // was.
        if (eventArgs.Action == NotifyCollectionChangedAction.Move) {
            if (this.AssociatedObject?.DataContext is ToolWindowElementViewModel vm && vm.ProviderViewModel != null) {
                // Rebuilds the whole list from the current column order. A column without a
                // GridViewColumnHeader, without a Tag, or whose Tag does not parse maps to Default
                // and is dropped, so tags [A, none, B] store [A, B].
                vm.ProviderViewModel.LastDetailColumnsOrder = this.gridView.Columns.Select(
                                                                                        d => d.Header is GridViewColumnHeader header
                                                                                            && header.Tag != null
                                                                                            && Enum.TryParse(
                                                                                                header.Tag.ToString(),
                                                                                                out SortPropertyType type)
                                                                                            ? type
                                                                                            : SortPropertyType.Default)
                                                                                   .Where(d => d != SortPropertyType.Default)
                                                                                   .ToList();
            }
        }
    }

    private void LoadColumnOrder()
    {
        if (this.gridView?.Columns == null) {
            return;
        }

        if (this.AssociatedObject?.DataContext is not ToolWindowElementViewModel vm) {
            return;
        }

        // With no stored order, the columns keep their declared order and user moves are recorded.
        if (vm.ProviderViewModel.LastDetailColumnsOrder != null) {
            var newIndex = 0;
            foreach (var lastColumnType in vm.ProviderViewModel.LastDetailColumnsOrder) {
                // Takes the first column whose header Tag parses to the saved type; a saved type
                // with no matching column is skipped and newIndex does not advance.
                var column = this.gridView.Columns.FirstOrDefault(
                    d => d.Header is GridViewColumnHeader header
                        && header.Tag != null
                        && Enum.TryParse(header.Tag.ToString(), out SortPropertyType type)
                        && lastColumnType == type);

                if (column != null) {
                    var oldIndex = this.gridView.Columns.IndexOf(column);
                    // The target index counts only the saved columns found so far. Example: saved [B, A]
                    // moves B to 0, then A to 1.
                    this.gridView.Columns.Move(oldIndex, newIndex);
                    newIndex++;
                }
            }

        }

        // Set only after the moves above, so the CollectionChanged events they raised were ignored
        // instead of being written back.
        this.columnOrderLoaded = true;
    }
}
