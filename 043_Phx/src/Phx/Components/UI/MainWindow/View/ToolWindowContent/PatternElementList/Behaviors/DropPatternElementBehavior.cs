/*
 * Lets the pattern element list accept drops. File drops and pattern project groups from elsewhere
 * are copied, while items dragged within the list's own ListBox are reordered. The preview drag
 * handlers choose the drag effect and record in isMove whether the drop is a reorder. OnDrop then
 * either renumbers the sort indices itself and asks the view model to re-sort, or passes the event
 * to DropPatternElements. Drop-line markers set while dragging are cleared after every drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.PatternElementList;
using Phx.Extensions;


namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.PatternElementList.Behaviors
{
    internal class DropPatternElementBehavior : Behavior<Grid>
    {
        #region Private members

        /// <summary>
        /// Set only by DragOver and read by OnDrop; when a drag matches no branch, it keeps the
        /// value from the last drag that set it.
        /// </summary>
        private bool isMove;

        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();
            // Enter and over share one handler, so the effect is decided the same way while the
            // drag moves.
            AssociatedObject.PreviewDragEnter += this.DragOver;
            AssociatedObject.PreviewDragOver += this.DragOver;
            AssociatedObject.PreviewDrop += this.OnDrop;
        }

        private void DragOver(object sender, DragEventArgs dragEventArgs)
        {
            // Starts from None, so any drag that no branch accepts is refused.
            dragEventArgs.Effects = DragDropEffects.None;
            var types = dragEventArgs.Data.GetFormats();

            var patternElementListViewModel = this.AssociatedObject.DataContext as PatternElementListViewModel;
            if (patternElementListViewModel == null)
            {
                return;
            }

            // Accepted as a copy when at least one dropped path can be handled by the knitting
            // element service.
            if (dragEventArgs.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var data = (string[]) dragEventArgs.Data.GetData((DataFormats.FileDrop));

                var dropFileFound =
                    data != null && data.Any(file =>
                        patternElementListViewModel.ApplicationService.KnittingElementService.CanHandleFileDrop(file));

                if (dropFileFound)
                {
                    dragEventArgs.Effects = DragDropEffects.Copy;
                    isMove = false;
                }
            }
            else if (types.Any(d => d == "PatternProjectGroupDescriptor"))
            {
                var descriptors = dragEventArgs.Data.GetPatterProjectGroupData(false);
                // Groups whose instance id differs from StaticIdentifier.Id, or that come from the
                // database, are copied, but only when they carry at least one descriptor.
                if ((descriptors.InstanceId != StaticIdentifier.Id || descriptors.Source == ProjectSource.Database) && descriptors.Descriptors.Any())
                {
                    dragEventArgs.Effects = DragDropEffects.Copy;
                    isMove = false;
                }
                else
                {
                    // Anything else is treated as a reorder only when the drag comes from a
                    // ListBox bound to this list's view model.
                    var s = dragEventArgs.Source as ListBox;
                    if (s?.DataContext is PatternElementListViewModel)
                    {
                        dragEventArgs.Effects = DragDropEffects.Move;

                        // Only the item under the cursor shows its drop line; without an item
                        // under the cursor, every drop line is hidden.
                        var lvi = (dragEventArgs.OriginalSource as FrameworkElement)?.FindVisualParent<ListBoxItem>();

                        if (lvi != null && (lvi.Content as PatternElementItemWrapperViewModel) is { } dropPosition)
                        {
                            dropPosition.ParentViewModel.PatternElements.ForEach(x => x.IsDropLineVisible = false);
                            dropPosition.IsDropLineVisible = true;
                        }
                        else
                        {
                            patternElementListViewModel.PatternElements.ForEach(x => x.IsDropLineVisible = false);
                        }

                        isMove = true;
                    }
                }
            }

            // Marking the preview event handled stops it from routing further, so no other handler
            // changes the effect set here.
            dragEventArgs.Handled = true; // always
        }

        private void OnDrop(object sender, DragEventArgs dragEventArgs)
        {
            if (isMove)
            {
                var viewModel = this.AssociatedObject.DataContext as PatternElementListViewModel;

                // A reorder needs the source ListBox's selected item to be an element wrapper and
                // the grid to be bound to the list view model.
                if (((ListBox)dragEventArgs.Source).SelectedItem is PatternElementItemWrapperViewModel && viewModel != null)
                {
                    var lvi = (dragEventArgs.OriginalSource as FrameworkElement)?.FindVisualParent<ListBoxItem>();

                    // Keeps the order of SelectedItems, which is the order the moved items take in
                    // the list.
                    var droppedElements = new List<PatternElementItemWrapperViewModel>();
                    foreach (var selectedItemObject in ((ListBox)dragEventArgs.Source).SelectedItems)
                    {
                        if (selectedItemObject is PatternElementItemWrapperViewModel selectedItemWrapperViewModel)
                        {
                            droppedElements.Add(selectedItemWrapperViewModel);
                        }
                    }


                    // Dropping onto an item puts the moved items in front of it; dropping anywhere
                    // else appends them.
                    if (lvi != null && (lvi.Content as PatternElementItemWrapperViewModel) is { } dropPosition)
                    {
                        if (dropPosition.PatternElementLocalViewModel != null)
                        {
                            // Sort indices start at 1, so subtracting 1 gives the zero-based
                            // position in the full list. Example: target with index 4 is at
                            // position 3.
                            var insertAt = dropPosition.PatternElementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject - 1;

                            // Example: A to E have sort indices 1 to 5, and B and E are dropped on
                            // D. Then insertAt is 3, the remaining list is A, C, D, and A and C
                            // lie in front of the target, so insertAt becomes 2. Inserting B and E
                            // gives A, C, B, E, D.
                            var orderTillDropPosition = viewModel.PatternElements
                                .Where(d => droppedElements.Contains(d) == false)
                                .OrderBy(x => x.PatternElementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject)
                                .ToList();

                            // The position in the shortened list is the number of remaining
                            // items in front of the target, so the dragged items land in front of
                            // the target and never past the list end.
                            insertAt = orderTillDropPosition.Count(x => x.PatternElementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject - 1 < insertAt);

                            foreach (var dragItem in droppedElements)
                            {
                                // The position stays within the list, so every item is inserted.
                                if (insertAt <= orderTillDropPosition.Count)
                                {
                                    orderTillDropPosition.Insert(insertAt++, dragItem);
                                }
                            }

                            // Renumbers the whole list from 1 in its new order, which closes any
                            // gaps. The lambda advances the captured counter once per item.
                            ushort currentSortIndex = 1;
                            orderTillDropPosition.ForEach(d => d.PatternElementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject = currentSortIndex++);

                            // The view model re-sorts its collection from the new indices.
                            viewModel.SortByUserDefined();
                        }
                    }
                    else
                    {
                        var orderTillDropPosition = viewModel.PatternElements
                            .OrderBy(x => x.PatternElementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject)
                            .ToList();

                        
                        // Removing and then adding moves the dragged items to the end. Example: A,
                        // B, C with B dragged becomes A, C, B, which is renumbered 1, 2, 3.
                        droppedElements.ForEach(d => orderTillDropPosition.Remove(d));
                        droppedElements.ForEach(d => orderTillDropPosition.Add(d));

                        ushort currentSortIndex = 1;
                        orderTillDropPosition.ForEach(d => d.PatternElementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject = currentSortIndex++);

                        viewModel.SortByUserDefined();
                    }
                }
            }
            else
            {
                (this.AssociatedObject.DataContext as PatternElementListViewModel)?.DropPatternElements(dragEventArgs);
            }

            // Runs for copy and move drops alike, so no drop line stays visible after a drop.
            if (this.AssociatedObject.DataContext is PatternElementListViewModel vm)
            {
                vm.PatternElements.ForEach(x => x.IsDropLineVisible = false);
            }

            dragEventArgs.Handled = true; // always
        }

        protected override void OnDetaching()
        {
            // Unhooks the same three handlers that OnAttached added, so the grid keeps no
            // reference to this behavior.
            AssociatedObject.PreviewDragEnter -= this.DragOver;
            AssociatedObject.PreviewDragOver -= this.DragOver;
            AssociatedObject.PreviewDrop -= this.OnDrop;
            base.OnDetaching();
        }

    }
}
