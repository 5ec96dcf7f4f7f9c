/*
 * Handles drops onto a tool-window grid that lists repository items. Dropped data is turned into
 * view models in the target folder in one of three ways: files from the file system are imported
 * by extension, a pattern project group is unpacked category by category, or repository ids
 * dragged inside the app are copied, linked or moved depending on the modifier key. The drop
 * target is the active directory, or a child directory when the pointer is over one. Afterwards
 * the dropped items are spliced into the current item order at the drop position. SortIndex is
 * renumbered from 1 and the view is re-sorted.
 */
using KnitExplorer.MainWindow.View.ToolWindow.Controls;
using KnitExplorer.MainWindow.ViewModel.ToolWindow;
using KnitExplorer.RepositoryProviderViewModels;
using KnitExplorer.RepositoryProviderViewModels.Items;
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Business.DataObject.ExtensionMethods;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.Helpers;

namespace KnitExplorer.MainWindow.View.ToolWindow.Behaviors
{
    /// <summary>
    /// Attached to a Grid whose DataContext is expected to be a ToolWindowElementViewModel; any
    /// other DataContext makes every drop a no-op.
    /// </summary>
    public class ElementViewDropBehavior : Behavior<Grid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // PreviewDrop is a tunnelling event, so the grid sees the drop before its children do.
            // The handler never sets Handled, so the event still reaches the children afterwards.
            AssociatedObject.PreviewDrop += OnDrop;
        }

        /// <summary>
        /// Works out the target folder and drop position first, then collects every newly placed
        /// item in droppedElements. Last, it rewrites SortIndex for the whole visible list.
        /// </summary>
        private void OnDrop(object sender, DragEventArgs dragEventArgs)
        {
            var elementVm = AssociatedObject.DataContext as ToolWindowElementViewModel;

            // The DropPanel around the element under the pointer reports whether the pointer was
            // over a placeholder (an insert position) or over a child (a subfolder).
            var dropPanel = ((dragEventArgs.OriginalSource as FrameworkElement)!).FindVisualParent<DropPanel>();
            var isDropOnPlaceholder = dropPanel?.IsDragOverPlaceholder ?? false;
            var isDropOnChild = dropPanel?.IsDragOverChild ?? false;
            // The id of the item bound to the panel marks the insert position. It is Guid.Empty
            // when there is no panel or no bound item, and then nothing matches it below.
            var dropPosition = ((dropPanel as FrameworkElement)?.DataContext as RepositoryItemBaseViewModel)?.ItemId ?? Guid.Empty;

            // Nothing happens unless there is a view model with an active directory.
            if (elementVm?.ProviderViewModel.ActiveDirectory != null)
            {
                var providerVm = elementVm.ProviderViewModel;

                // The conditional binds looser than ??. A child drop therefore uses the directory
                // view model under the pointer and falls back to the active directory when the
                // pointer's DataContext is not a directory.
                var directoryViewModel = !isDropOnChild
                                             ? providerVm.ActiveDirectory
                                             : ((dragEventArgs.OriginalSource as FrameworkElement)?.DataContext as RepositoryDirectoryViewModel)
                                         ?? providerVm.ActiveDirectory;

                // On a placeholder drop this keeps the items before the drop position. For A,B,C,D
                // dropped on C's placeholder it gives [A,B]. Otherwise it is the whole visible
                // list, so dropped items end up at the end. If dropPosition matches nothing,
                // TakeWhile keeps every item.
                var orderTillDropPosition = isDropOnPlaceholder
                                                ? elementVm.ItemsView.OfType<RepositoryItemBaseViewModel>()
                                                    .TakeWhile(itm => itm.ItemId != dropPosition).ToList()
                                                : elementVm.ItemsView.OfType<RepositoryItemBaseViewModel>().ToList();

                // The other half of the split: the drop-position item and everything after it,
                // here [C,D]. It is empty when dropPosition matches nothing and null when the drop
                // was not on a placeholder.
                var orderAboveDropPosition = isDropOnPlaceholder
                                                 ? elementVm.ItemsView.OfType<RepositoryItemBaseViewModel>()
                                                     .SkipWhile(itm => itm.ItemId != dropPosition).ToList()
                                                 : null;

                var droppedElements = new List<RepositoryItemBaseViewModel>();

                // The format names of the drag data are used below to recognise drags that start
                // inside the application.
                var listOfDataObject = dragEventArgs.Data.GetFormats();


                //elements from file system
                if (dragEventArgs.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    // The cast gives null if the FileDrop payload is not a string array, and then
                    // no file is imported.
                    var files = dragEventArgs.Data.GetData(DataFormats.FileDrop) as string[];
                    if (files != null)
                    {
                        // A machine folder accepts only .smd files. Other folders accept five
                        // other extensions, so each folder type ignores the other type's files.
                        if (providerVm.IsMachineFolder())
                        {
                            // EndsWith with a plain string compares case-sensitively, so an
                            // upper-case extension is skipped. Files are handled grouped by
                            // extension, which decides their order in droppedElements.
                            foreach (var f in files.Where(itm => itm.EndsWith(".smd")))
                            {
                                // An import that returns true but gives no view model adds nothing
                                // to the reorder list.
                                if (directoryViewModel.ImportMachine(f, out var imp))
                                {
                                    if (imp != null)
                                    {
                                        droppedElements.Add(imp);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Each extension maps to its own import method on the target
                            // directory. All five loops follow the same pattern: import, then
                            // record the new view model if one was returned.
                            foreach (var f in files.Where(itm => itm.EndsWith(".smf")))
                            {
                                if (directoryViewModel.ImportKnittingElement(f, out var imp))
                                {
                                    if (imp != null)
                                    {
                                        droppedElements.Add(imp);
                                    }
                                }
                            }

                            foreach (var f in files.Where(itm => itm.EndsWith(".scaf")))
                            {
                                if (directoryViewModel.ImportColorArrangeElement(f, out var imp))
                                {
                                    if (imp != null)
                                    {
                                        droppedElements.Add(imp);
                                    }
                                }
                            }

                            foreach (var f in files.Where(itm => itm.EndsWith(".spef")))
                            {
                                if (directoryViewModel.ImportPatternElement(f, out var imp))
                                {
                                    if (imp != null)
                                    {
                                        droppedElements.Add(imp);
                                    }
                                }
                            }

                            foreach (var f in files.Where(itm => itm.EndsWith(".slsf")))
                            {
                                if (directoryViewModel.ImportLineShape(f, out var imp))
                                {
                                    if (imp != null)
                                    {
                                        droppedElements.Add(imp);
                                    }
                                }
                            }

                            foreach (var f in files.Where(itm => itm.EndsWith(".sgsf")))
                            {
                                if (directoryViewModel.ImportGradingShape(f, out var imp))
                                {
                                    if (imp != null)
                                    {
                                        droppedElements.Add(imp);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Only these three formats count as an internal drag; a drop with none of them
                    // changes no items. The list is still renumbered below.
                    if (listOfDataObject.Any(i => i == "PatternProjectGroupDescriptor" || i == "RepositoryId" || i == "RepositoryIdCollection"))
                    {
                        // The group payload is read only when its format is present, so drags that
                        // carry only repository ids get null here.
                        var ppg = listOfDataObject.Contains("PatternProjectGroupDescriptor") ? dragEventArgs.Data.GetPatterProjectGroupData(true) : null;

                        // A group whose InstanceId equals StaticIdentifier.Id is not imported as a
                        // group. It falls through to the id-based handling in the else branch.
                        if (ppg != null && ppg.InstanceId != StaticIdentifier.Id)
                        {
                            // The group is stamped as imported, and its version is set, before its
                            // contents are added.
                            ppg.Source = ProjectSource.ImportedFrom;
                            ppg.Version = "2.11.3700.0";

                            // A group with no descriptors adds nothing.
                            if (ppg.Descriptors.Any())
                            {
                                var imported = LoadItemsFromPatternProjectGroupDescription(ppg, providerVm, directoryViewModel);
                                droppedElements.AddRange(imported);
                            }
                        }
                        else
                        {
                            // Every format is visited, but only the two id formats set a value. A
                            // drag carrying both a single id and a collection is handled in two
                            // separate passes.
                            foreach (var format in listOfDataObject)
                            {
                                Guid? droppedItemId = null;
                                List<Guid>? droppedItemIds = null;

                                switch (format)
                                {
                                    case "RepositoryId":
                                        // The as-cast gives null for any payload that is not a
                                        // Guid, which skips the single-item branch.
                                        droppedItemId = dragEventArgs.Data.GetDataEx("RepositoryId") as Guid?;
                                        break;

                                    case "RepositoryIdCollection":
                                        droppedItemIds = dragEventArgs.Data.GetDataEx("RepositoryIdCollection") as List<Guid>;
                                        break;
                                }

                                // Dragged Item resides in Folder (get id if element from tree control)
                                if ((droppedItemId != null) && (droppedItemId != Guid.Empty) && (droppedItemId.Value != directoryViewModel.ItemId))
                                {
                                    // The key state must equal a single flag exactly. Ctrl copies
                                    // and Alt links. Any other combination, including no key,
                                    // moves the item.
                                    switch (dragEventArgs.KeyStates)
                                    {
                                        case DragDropKeyStates.ControlKey:
                                            // The current override cursor is saved, a wait cursor
                                            // is shown while copying, and the saved one is
                                            // restored afterwards.
                                            var currentCursory = Mouse.OverrideCursor;
                                            Mouse.SetCursor(Cursors.Wait);
                                            if (providerVm.TryCopyRepositoryItem(droppedItemId.Value, directoryViewModel, out var newItemId))
                                            {
                                                // The copy is looked up by its new id in the target
                                                // directory's items. First expects it to be there
                                                // already and throws InvalidOperationException
                                                // otherwise.
                                                droppedElements.Add(directoryViewModel.RepositoryItems.First(m => m.ItemId == newItemId));
                                            }

                                            Mouse.SetCursor(currentCursory);
                                            break;
                                        
                                        case DragDropKeyStates.AltKey:
                                            // CreateLink returns Guid.Empty when the source id is
                                            // unknown, and then nothing is recorded.
                                            var guidOfCreatedLink = CreateLink(droppedItemId.Value);
                                            if (guidOfCreatedLink != Guid.Empty)
                                            {
                                                droppedElements.Add(directoryViewModel.RepositoryItems.First(itm => itm.ItemId == guidOfCreatedLink));
                                            }
                                            break;

                                        default:
                                            // The moved item keeps its id, so it is found again in
                                            // the target directory under the same id.
                                            if (providerVm.TryMoveRepositoryItem(droppedItemId.Value, directoryViewModel))
                                            {
                                                droppedElements.Add(directoryViewModel.RepositoryItems.First(m => m.ItemId == droppedItemId.Value));
                                            }

                                            // The selection is cleared only after a move, whether
                                            // or not the move succeeded. Copy and link leave it as
                                            // it was.
                                            providerVm.ResetSelectedItems();
                                            break;
                                    }

                                }

                                // From multiple selected items
                                if ((droppedItemIds != null) && (droppedItemIds.Any()))
                                {
                                    // Same three key-state cases as the single item, applied to
                                    // each id in turn. A failed item is skipped without stopping
                                    // the rest.
                                    switch (dragEventArgs.KeyStates)
                                    {
                                        case DragDropKeyStates.ControlKey:
                                            var currentCursory = Mouse.OverrideCursor;
                                            Mouse.SetCursor(Cursors.Wait);
                                            droppedItemIds?.ForEach(itm =>
                                            {
                                                if (providerVm.TryCopyRepositoryItem(itm, directoryViewModel, out var newItemId))
                                                {
                                                    droppedElements.Add(directoryViewModel.RepositoryItems.First(m => m.ItemId == newItemId));
                                                }
                                            });

                                            Mouse.SetCursor(currentCursory);
                                            break;

                                        case DragDropKeyStates.AltKey:
                                            droppedItemIds?.ForEach(itm =>
                                            {
                                                var guidOfCreatedLink = CreateLink(itm);
                                                if (guidOfCreatedLink != Guid.Empty)
                                                {
                                                    droppedElements.Add(directoryViewModel.RepositoryItems.First(itm2 => itm2.ItemId == guidOfCreatedLink));
                                                }
                                            });
                                            break;

                                        default:
                                            droppedItemIds?.ForEach(itm =>
                                            {
                                                if (providerVm.TryMoveRepositoryItem(itm, directoryViewModel))
                                                {
                                                    droppedElements.Add(directoryViewModel.RepositoryItems.First(itm2 => itm2.ItemId == itm));
                                                }
                                            });
                                            // As with a single move, the selection is reset once
                                            // after the whole batch.
                                            providerVm.ResetSelectedItems();
                                            break;
                                    }
                                }

                                // A local function that creates a link entry in the target
                                // directory and returns the link's fresh id. It looks the source
                                // up through the provider, so the source can sit in any folder.
                                Guid CreateLink(Guid newItemId)
                                {
                                    var itm = directoryViewModel.ProviderViewModel.GetItemById(newItemId);
                                    if (itm != null)
                                    {
                                        // Linking to a link points the new link at that link's
                                        // target, so links never chain more than one level.
                                        if (itm is IRepositoryLink link)
                                        {
                                            // create link to link leads to next level of link
                                            newItemId = link.TargetId;
                                        }

                                        var guid = Guid.NewGuid();
                                        // The last argument marks whether the link target is a
                                        // directory.
                                        directoryViewModel.AddLink((Guid)guid, newItemId, itm.RepositoryItemType == RepositoryItemType.Directory);
                                        return (Guid)guid;
                                    }

                                    return Guid.Empty;
                                }
                            }
                        }
                    }
                }

                // Dropped items are removed first so a move within the same list does not leave
                // duplicates.
                droppedElements.ForEach(m => orderTillDropPosition.Remove(m));
                // On a child drop the items now live in the subfolder, so they are left out of
                // this list. On other drops they are appended right after the items before the
                // drop position.
                if (!isDropOnChild)
                {
                    droppedElements.ForEach(m => orderTillDropPosition.Add(m));
                }

                if (orderAboveDropPosition != null)
                {
                    // Dropping B on A's placeholder in A,B,C,D gives an empty first part and
                    // [A,B,C,D] after it. Removing B from the second part and appending it gives
                    // [B,A,C,D].
                    droppedElements.ForEach(m => orderAboveDropPosition.Remove(m));
                }

                orderAboveDropPosition?.ForEach(m => orderTillDropPosition.Add(m));
                short currentSortIndex = 1;
                // Renumbers the final list 1, 2, 3 and so on. The counter then holds one past the
                // last index, which becomes NextFreeSortIndex. For five items that is 6.
                orderTillDropPosition.ForEach(m => m.SortIndex = currentSortIndex++);
                directoryViewModel.NextFreeSortIndex = currentSortIndex;
                // The view is re-sorted so the new SortIndex values show at once.
                elementVm.SortBySortIndex();
            }
        }

        /// <summary>
        /// Adds each valid entry of the group to the target folder and returns the view models it
        /// created. Categories are processed in a fixed order: declarations, knitting arrangements,
        /// declaration arrangements, knitting elements, yarn types, then yarn textures.
        /// </summary>
        private IEnumerable<RepositoryItemBaseViewModel> LoadItemsFromPatternProjectGroupDescription(IPatternProjectGroupDescriptor groupDescriptor, RepositoryProviderViewModel providerVm, RepositoryDirectoryViewModel targetDirectory)
        {
            // Collects the view models created from the group, and the caller appends them to the
            // reorder list. GetPatternProjects splits the group into six sequences, one per
            // category. Each entry carries a name, the loaded object or null, and an error or
            // null.
            var imported = new List<RepositoryItemBaseViewModel>();

            // **************************************************
            // knitting elements
            groupDescriptor.GetPatternProjects(
                out var knittingElements,
                out var declarationElements,
                out var declarationArrangeElements,
                out var knittingArrangeElements,
                out var yarnTypes,
                out var yarnTextures);

            // **************************************************
            // declaration elements
            foreach (var dec in declarationElements)
            {
                // A loaded object is added to the target folder; an entry without one reports its
                // error instead.
                if (dec.Item2 != null)
                {
                    // In a machine folder loaded entries are skipped silently, while load errors
                    // are still shown.
                    if (!providerVm.IsMachineFolder())
                    {
                        // The object's own metadata name is used as the name of the new repository
                        // item.
                        if (targetDirectory.AddImportedPatternElement(dec.Item2, dec.Item2.MetaData.Name, out var importedVm))
                        {
                            if (importedVm != null)
                            {
                                imported.Add(importedVm);
                            }
                        }
                    }
                }
                else
                {
                    // An entry with neither a loaded object nor an error is skipped without a
                    // message.
                    if (dec.Item3 != null)
                    {
                        // Shows the load error for this entry under its name.
                        DragDropUtils.ShowFileError(dec.Item1, dec.Item3, true);
                    }
                }
            }

            // **************************************************
            // knitting arrange elements
            foreach (var dec in knittingArrangeElements)
            {
                // Knitting arrange entries follow the same pattern: added only outside machine
                // folders, otherwise their error is shown.
                if (dec.Item2 != null)
                {
                    if (!providerVm.IsMachineFolder())
                    {
                        if (targetDirectory.AddImportedKnittingArrangeElement(dec.Item2, dec.Item2.MetaData.Name, out var importedVm))
                        {
                            if (importedVm != null)
                            {
                                imported.Add(importedVm);
                            }
                        }
                    }
                }
                else
                {
                    if (dec.Item3 != null)
                    {
                        DragDropUtils.ShowFileError(dec.Item1, dec.Item3, true);
                    }
                }
            }

            // **************************************************
            // declaration arrange elements
            foreach (var dec in declarationArrangeElements)
            {
                // Declaration arrange entries are added as colour arrange elements.
                if (dec.Item2 != null)
                {
                    if (!providerVm.IsMachineFolder())
                    {
                        if (targetDirectory.AddImportedColorArrangeElement(dec.Item2, dec.Item2.MetaData.Name, out var importedVm))
                        {
                            if (importedVm != null)
                            {
                                imported.Add(importedVm);
                            }
                        }
                    }
                }
                else
                {
                    if (dec.Item3 != null)
                    {
                        DragDropUtils.ShowFileError(dec.Item1, dec.Item3, true);
                    }
                }
            }

            // **************************************************
            // knitting elements
            foreach (var dec in knittingElements)
            {
                // Knitting element entries follow the same add-or-report pattern.
                if (dec.Item2 != null)
                {
                    if (!providerVm.IsMachineFolder())
                    {
                        if (targetDirectory.AddImportedKnittingElement(dec.Item2, dec.Item2.MetaData.Name, out var importedVm))
                        {
                            if (importedVm != null)
                            {
                                imported.Add(importedVm);
                            }
                        }

                    }
                }
                else
                {
                    if (dec.Item3 != null)
                    {
                        DragDropUtils.ShowFileError(dec.Item1, dec.Item3, true);
                    }
                }
            }

            // **************************************************
            // yarn types
            foreach (var ytp in yarnTypes)
            {
                // Yarn type entries follow the same pattern and are added as yarn types.
                if (ytp.Item2 != null)
                {
                    if (!providerVm.IsMachineFolder())
                    {
                        if (targetDirectory.AddImportedYarnType(ytp.Item2, ytp.Item2.MetaData.Name, out var importedVm))
                        {
                            if (importedVm != null)
                            {
                                imported.Add(importedVm);
                            }
                        }
                    }
                }
                else
                {
                    if (ytp.Item3 != null)
                    {
                        DragDropUtils.ShowFileError(ytp.Item1, ytp.Item3, true);
                    }
                }
            }

            // **************************************************
            // yarn textures
            foreach (var ytx in yarnTextures)
            {
                // Yarn texture entries are handled last, again added only outside machine folders.
                if (ytx.Item2 != null)
                {
                    if (!providerVm.IsMachineFolder())
                    {
                        if (targetDirectory.AddImportedYarnTexture(ytx.Item2, ytx.Item2.MetaData.Name, out var importedVm))
                        {
                            if (importedVm != null)
                            {
                                imported.Add(importedVm);
                            }
                        }
                    }
                }
                else
                {
                    if (ytx.Item3 != null)
                    {
                        DragDropUtils.ShowFileError(ytx.Item1, ytx.Item3, true);
                    }
                }
            }

            // The list is in category order, then entry order within each category, and that order
            // carries through to the SortIndex numbering.
            return imported;
        }

        protected override void OnDetaching()
        {
            // Unsubscribing mirrors OnAttached, so a detached grid no longer routes drops to this
            // behavior.
            AssociatedObject.PreviewDrop -= OnDrop;
            base.OnDetaching();
        }
    }
}
