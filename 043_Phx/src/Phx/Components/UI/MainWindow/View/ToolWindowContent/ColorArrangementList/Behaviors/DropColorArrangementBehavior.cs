/*
 * Handles drops onto the colour arrangement list area. It accepts files from the shell, pattern
 * project groups from another instance or from a cut to the clipboard, and reordering of rows
 * dragged within the list itself. The drag-enter and drag-over handler chooses the allowed effect,
 * shows the drop line on the row under the mouse, and records in isMove whether the drag is an
 * internal reorder. The drop handler relies on that flag: a reorder rewrites the sort indexes of
 * all rows from 1 upward and re-sorts the list, and anything else goes to the knitting element
 * service along with the project data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using Phx.Components.Business;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ColorArrangementList;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Extensions;

namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.ColorArrangementList.Behaviors;

internal class DropColorArrangementBehavior : Behavior<Grid>
{
    /// <summary>
    /// Written by the drag handler and read by the drop handler, so the drop uses the value from
    /// the last drag event.
    /// </summary>
    private bool isMove = false;
    protected override void OnAttached()
    {
        base.OnAttached();
        // Enter and over share one handler, so the effect is already set before the first over
        // event.
        AssociatedObject.PreviewDragEnter += DragOver;
        AssociatedObject.PreviewDragOver += DragOver;
        AssociatedObject.PreviewDrop += OnDrop;
    }

    private void DragOver(object sender, DragEventArgs dragEventArgs)
    {
        // Starts from no effect, so any drag not recognised below is refused.
        dragEventArgs.Effects = DragDropEffects.None;
        var possibilities = dragEventArgs.Data.GetFormats();
        if (AssociatedObject.DataContext is not ColorArrangementListViewModel viewModel)
            return;

        // Shell file drops are accepted as copies when at least one path can be handled by the
        // knitting element service.
        if (dragEventArgs.Data.GetDataPresent(DataFormats.FileDrop))
        {
            var data = dragEventArgs.Data.GetData(DataFormats.FileDrop) as string[];
            if (data != null && data.Any(file => viewModel.ApplicationService.KnittingElementService.CanHandleFileDrop(file)))
            {
                dragEventArgs.Effects = DragDropEffects.Copy;
                isMove = false;
            }
        }
        else
        {
            if (possibilities.Any(s => s == "PatternProjectGroupDescriptor"))
            {
                var data = dragEventArgs.Data.GetPatterProjectGroupData(false);
                // Group data counts as external when it carries another instance id or comes from
                // a cut to the clipboard; external data with at least one descriptor is offered as
                // a copy.
                if (data.InstanceId != StaticIdentifier.Id || data.Source == ProjectSource.ClipboardCut)
                {
                    if (data.Descriptors.Any())
                    {
                        dragEventArgs.Effects = DragDropEffects.Copy;
                        isMove = false;
                        dragEventArgs.Handled = true;
                        return;
                    }
                }
                // Sind keine Daten drin, kann es nur das ListView sein -> mverschieben
                if (dragEventArgs.Source is ListBox { DataContext: ColorArrangementListViewModel } _)
                {
                    dragEventArgs.Effects = DragDropEffects.None | DragDropEffects.Move;
                    var listViewItem = VisualHelperClass.FindVisualParent<ListBoxItem>(dragEventArgs.OriginalSource as FrameworkElement);
                    // Das ist nur für die Anzeige der Line. Kein Problem wenn es null ist da dann alle ausgeschaltet werden.
                    if (listViewItem != null && listViewItem.Content is ColorArrangementItemWrapperViewModel element)
                    {
                        // Every drop line is switched off first, so only the row under the mouse
                        // shows one.
                        element.ParentViewModel.ColorArrangementItemWrapperViewModels.ForEach(x => x.IsDropLineVisible = false);
                        element.IsDropLineVisible = true;
                    }
                    else
                    {
                        viewModel.ColorArrangementItemWrapperViewModels.ForEach(x => x.IsDropLineVisible = false);
                    }

                    isMove = true;
                }
            }
        }
        // Marking the event handled stops it from travelling further, so the effect set here is
        // the one reported back to the drag source.
        dragEventArgs.Handled = true;
    }

    private void OnDrop(object sender, DragEventArgs dragEventArgs)
    {
        ColorArrangementListViewModel viewModel1 = AssociatedObject.DataContext as ColorArrangementListViewModel;
        if (viewModel1 == null) 
        {
            return;
        }
        if (isMove == true)
        {
            // In a reorder, the dragged items are the current selection of the list box that
            // raised the event.
            if (((ListBox)dragEventArgs.Source).SelectedItem is ColorArrangementItemWrapperViewModel)
            {
                var targeItem = VisualHelperClass.FindVisualParent<ListBoxItem>(dragEventArgs.OriginalSource as FrameworkElement);

                List<ColorArrangementItemWrapperViewModel> droppedElements = new List<ColorArrangementItemWrapperViewModel>();

                // The items are collected in the order SelectedItems yields them, which is also
                // the order in which they are reinserted.
                foreach (var o in ((ListBox)dragEventArgs.Source).SelectedItems)
                {
                    if (o is ColorArrangementItemWrapperViewModel item)
                    {
                        droppedElements.Add(item);
                    }
                }

                if (targeItem is { Content: ColorArrangementItemWrapperViewModel targeElement })
                {
                    // Only local entries expose a sort index through their metadata view model; a
                    // drop on any other row leaves the order unchanged.
                    if (targeElement.ColorArrangementViewModelBase is IColorArrangementLocalViewModel)
                    {

                        // The sort index starts at 1, so subtracting 1 gives a zero-based list
                        // position. For example, a target with index 3 is at position 2 of the full
                        // list.
                        int targetPosition = ((IColorArrangementLocalViewModel)targeElement.ColorArrangementViewModelBase).MetaDataViewModel.SortIndexForToolWindowsInProject - 1;
                        // Example: for rows A1, B2, C3, D4 with D dropped onto B, targetPosition
                        // is 1. The remaining list is A, B, C, and the count below gives 1 because
                        // only A lies before B. After the insert the order is A, D, B, C.
                        List<ColorArrangementItemWrapperViewModel> orderTillDropPosition = viewModel1.ColorArrangementItemWrapperViewModels.
                                               Where(m => !droppedElements.Contains(m)).
                                               OrderBy(x => x.ColorArrangementViewModelBase.ColorArrangementData.MetaData.SortIndexForToolWindowsInProject).ToList();
                        // The position in the shortened list is the number of remaining entries in
                        // front of the target, so the dropped entries land in front of the target.
                        targetPosition = orderTillDropPosition.Count(x => x.ColorArrangementViewModelBase.ColorArrangementData.MetaData.SortIndexForToolWindowsInProject - 1 < targetPosition);

                        foreach (var colorArrangementItemWrapperViewModel in droppedElements)
                        {
                            // The counted position never passes the end of the list, so every
                            // dragged entry is reinserted.
                            if (targetPosition <= orderTillDropPosition.Count)
                            {
                                orderTillDropPosition.Insert(targetPosition++, colorArrangementItemWrapperViewModel);
                            }
                        }

                        // Renumbering from 1 in list order closes any gaps; in the example, A, D,
                        // B and C get 1, 2, 3 and 4.
                        ushort currentSortIndex = 1;
                        orderTillDropPosition.ForEach(m => m.ColorArrangementViewModelBase.ColorArrangementData.MetaData.SortIndexForToolWindowsInProject = currentSortIndex++);

                        // Called after all indexes are written, so the list is re-sorted by the
                        // new values.
                        viewModel1.SortByUserDefined();
                    }
                }
                else
                {
                    // A drop off any row moves the dragged items to the end, in selection order,
                    // and renumbers every row from 1.
                    List<ColorArrangementItemWrapperViewModel> orderTillDropPosition1 = viewModel1.ColorArrangementItemWrapperViewModels.
                                               OrderBy(x => x.ColorArrangementViewModelBase.ColorArrangementData.MetaData.SortIndexForToolWindowsInProject).ToList();


                    droppedElements.ForEach(m => orderTillDropPosition1.Remove(m));
                    droppedElements.ForEach(m => orderTillDropPosition1.Add(m));

                    ushort currentSortIndex1 = 1;
                    orderTillDropPosition1.ForEach(m => m.ColorArrangementViewModelBase.ColorArrangementData.MetaData.SortIndexForToolWindowsInProject = currentSortIndex1++);

                    viewModel1.SortByUserDefined();
                }
            }
        }
        else
        {
            // Each offered format is checked in turn, so an object carrying both a file list and
            // group data is handled for both.
            foreach (var string1 in dragEventArgs.Data.GetFormats())
            {
                if (string1 == DataFormats.FileDrop)
                {
                    if (dragEventArgs.Data.GetDataPresent(DataFormats.FileDrop) == true)
                    {
                        var files = dragEventArgs.Data.GetData(DataFormats.FileDrop) as string[];
                        if (files != null)
                        {
                            viewModel1.ApplicationService.KnittingElementService.HandleFileDrop(files, viewModel1.PatternProjectDataViewModel.PatternProjectData);
                        }
                    }
                }
                else if (string1 == "PatternProjectGroupDescriptor")
                {
                    IPatternProjectGroupDescriptor patternProjectGroupDescriptor =
                       dragEventArgs.Data.GetPatterProjectGroupData(false);
                    if (patternProjectGroupDescriptor != null)
                    {
                        // Muster von außerhalb: Steht HashCode wirklich drin und Items vorhanden
                        if (patternProjectGroupDescriptor.InstanceId != StaticIdentifier.Id || patternProjectGroupDescriptor.Source == ProjectSource.ClipboardCut)
                        {
                            // Erst die Daten laden (bei Move wird die Gruppe neu angelegt solange drag noch aktiv ist) - dann den Drop ausführen
                            if (patternProjectGroupDescriptor.Descriptors.Any())
                            {

                                // The checks above use the group read with false; the group is
                                // read again with true, and only that second result is passed to
                                // the service.
                                patternProjectGroupDescriptor = dragEventArgs.Data.GetPatterProjectGroupData(true);
                                viewModel1.ApplicationService.KnittingElementService.HandlePatternProjectGroupDrop(
                                                       patternProjectGroupDescriptor, viewModel1.PatternProjectDataViewModel.PatternProjectData);
                            }
                        }
                    }
                }
            }
        }

        // Drop lines are hidden after every drop, whichever branch ran.
        viewModel1.ColorArrangementItemWrapperViewModels.ForEach(x => x.IsDropLineVisible = false);
        dragEventArgs.Handled = true;
    }
    protected override void OnDetaching()
    {
        // Removes exactly the handlers that OnAttached added, while AssociatedObject is still set.
        AssociatedObject.PreviewDragEnter -= DragOver;
        AssociatedObject.PreviewDragOver -= DragOver;
        AssociatedObject.PreviewDrop -= OnDrop;
        base.OnDetaching();
    }
}
