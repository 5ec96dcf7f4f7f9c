/*
 * Handles drops onto the repository tree. Drag enter and drag over both go to OnDragOver, which
 * marks the hovered item, refuses targets under quick access, the favorite folder or a machine
 * share folder, and picks the shown effect from the data formats and modifier keys. OnDrop finds
 * the target directory from the element under the pointer. It then imports dropped files by
 * extension, imports a pattern project group dropped from another instance, or copies, links or
 * moves repository items by id. OnDragLeave and OnDrop clear the hover mark that OnDragOver sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using KnitExplorer.RepositoryProviderViewModels.Items;
using Microsoft.Xaml.Behaviors;
using Phx.Components.Business;
using Phx.Components.Business.DataObject.ExtensionMethods;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService;

namespace KnitExplorer.MainWindow.View.ToolWindow.Behaviors;

/// <summary>
/// Behavior for the <see cref="TreeView"/> class.
/// </summary>
public class TreeViewDropBehavior : Behavior<TreeView>
{
    /// <inheritdoc />
    protected override void OnAttached()
    {
        base.OnAttached();
        // Enter uses the same handler as over, so the effect is set from the moment the pointer
        // enters the tree.
        this.AssociatedObject.PreviewDragEnter += this.OnDragOver;
        this.AssociatedObject.PreviewDragOver  += this.OnDragOver;
        this.AssociatedObject.PreviewDragLeave += this.OnDragLeave;
        this.AssociatedObject.PreviewDrop      += this.OnDrop;
    }

    private void OnDrop(object? sender, DragEventArgs dragEventArgs)
    {
        // The target is the data context of the element under the pointer; a drop on an item that
        // is not a directory, or on empty tree space, does nothing.
        var directoryViewModel = (dragEventArgs.OriginalSource as FrameworkElement)?.DataContext as RepositoryDirectoryViewModel;

        if (directoryViewModel is null) {
            // Marked handled even when ignored, so handlers of the bubbling Drop event are not
            // invoked.
            dragEventArgs.Handled = true;
            return;
        }

        // Clears the hover mark that OnDragOver set on this directory.
        directoryViewModel.IsDragOverTreeView = false;

        var formats = dragEventArgs.Data.GetFormats();

        // File drops come first: when file names are present, any repository ids or project group
        // in the same data are ignored.
        if (dragEventArgs.Data.GetDataPresent(DataFormats.FileDrop)) {
            var files = (string[])dragEventArgs.Data.GetData(DataFormats.FileDrop)!;

            // Each extension group is imported in turn, so .smf files go first wherever they sit
            // in the dropped list, and files with any other extension are ignored.
            if (files is not null) {
                // Imports the .smf files dropped on the knitting element repository view.
                foreach (var f in files.Where(s => s.EndsWith(".smf"))) {
                    directoryViewModel.ImportKnittingElement(f);
                }

                foreach (var f in files.Where(s => s.EndsWith(".scaf"))) {
                    // The out values returned by these three imports are not used here.
                    directoryViewModel.ImportColorArrangeElement(f, out _);
                }

                // Imports the .spef files dropped on the pattern element repository view.
                foreach (var f in files.Where(s => s.EndsWith(".spef"))) {
                    directoryViewModel.ImportPatternElement(f);
                }

                foreach (var f in files.Where(s => s.EndsWith(".slsf"))) {
                    directoryViewModel.ImportLineShape(f, out _);
                }

                foreach (var f in files.Where(s => s.EndsWith(".sgsf"))) {
                    directoryViewModel.ImportGradingShape(f, out _);
                }
            }
        }
        else if (formats.Any(
                     s
                         => s == "PatternProjectGroupDescriptor"
                             || s == "RepositoryId"
                             || s == "RepositoryIdCollection")) {
            // Read the dropped project group, if present
            IPatternProjectGroupDescriptor groupDescriptor = formats.Contains("PatternProjectGroupDescriptor")
                ? dragEventArgs.Data.GetPatterProjectGroupData(true)
                : null;

            // A group read from this same instance falls through to the else branch and is handled
            // as a drop of repository ids; comparing InstanceId with StaticIdentifier.Id tells the
            // two cases apart.
            if (groupDescriptor != null && groupDescriptor.InstanceId != StaticIdentifier.Id) {
                // A project dropped from another instance is marked as a user project
                groupDescriptor.Source  = ProjectSource.UserV3;
                groupDescriptor.Version = "2.11.3700.0";

                // An empty group adds nothing, but its Source and Version have already been
                // changed on the descriptor.
                if (groupDescriptor.Descriptors.Any()) {
                    // Splits the group into six lists of (path, element, errors) tuples, one list
                    // for each element kind.
                    groupDescriptor.GetPatternProjects(
                        out var knittingElements,
                        out var patternElements,
                        out var colorArrangeElements,
                        out var knittingArrangeElements,
                        out var yarnTypeElements,
                        out var yarnTextureElements);

                    // Add all found pattern elements
                    foreach (var (patternElementPath, patternElement, errors) in patternElements) {
                        // Each tuple holds either a loaded element, which is added under its
                        // metadata name, or errors, which are shown for its path; a tuple with
                        // neither is skipped. The same pattern repeats for every kind below.
                        if (patternElement is not null) {
                            directoryViewModel.AddImportedPatternElement(patternElement, patternElement.MetaData.Name, out _);
                        }
                        else if (errors is not null) {
                            DragDropUtils.ShowFileError(patternElementPath, errors, true);
                        }
                    }

                    // The kinds are processed in a fixed order: pattern, knitting arrange, color
                    // arrange, knitting, yarn type, yarn texture.
                    foreach (var (arrEfomentPath, arrangeElement, errors) in knittingArrangeElements) {
                        if (arrangeElement is not null) {
                            directoryViewModel.AddImportedKnittingArrangeElement(arrangeElement, arrangeElement.MetaData.Name, out _);
                        }
                        else if (errors is not null) {
                            DragDropUtils.ShowFileError(arrEfomentPath, errors, true);
                        }
                    }

                    // Add all found color arrange elements
                    foreach (var (colorArrangePatheter, colorElementArrangeElement, errors) in colorArrangeElements) {
                        if (colorElementArrangeElement is not null) {
                            directoryViewModel.AddImportedColorArrangeElement(
                                colorElementArrangeElement,
                                colorElementArrangeElement.MetaData.Name,
                                out _);
                        }
                        else if (errors is not null) {
                            DragDropUtils.ShowFileError(colorArrangePatheter, errors, true);
                        }
                    }

                    // Add all found knitting elements
                    foreach (var (knittingElementPath, knittingElement, errors) in knittingElements) {
                        if (knittingElement is not null) {
                            directoryViewModel.AddImportedKnittingElement(
                                knittingElement,
                                knittingElement.MetaData.Name,
                                out _);
                        }
                        else if (errors is not null) {
                            DragDropUtils.ShowFileError(knittingElementPath, errors, true);
                        }
                    }

                    // Add all found yarn type elements
                    foreach (var (yarnTypePath, yarnTypeElement, errors) in yarnTypeElements) {
                        if (yarnTypeElement is not null) {
                            directoryViewModel.AddImportedYarnType(
                                yarnTypeElement,
                                yarnTypeElement.MetaData.Name,
                                out _);
                        }
                        else if (errors is not null) {
                            DragDropUtils.ShowFileError(yarnTypePath, errors, true);
                        }
                    }

                    // Add all found yarn texture elements
                    foreach (var (yarnTexturePath, yarnTextureElement, errors) in yarnTextureElements) {
                        if (yarnTextureElement is not null) {
                            directoryViewModel.AddImportedYarnTexture(
                                yarnTextureElement,
                                yarnTextureElement.MetaData.Name,
                                out _);
                        }
                        else if (errors is not null) {
                            DragDropUtils.ShowFileError(yarnTexturePath, errors, true);
                        }
                    }
                }
            }
            else {
                // Reached when no group from another instance was read. Each format is checked in
                // turn, so data that carries both a single id and an id collection handles both.
                foreach (var format in formats) {
                    // Read the repository ids of the dragged items
                    Guid? itemGuid = null;
                    List<Guid> itemGuidCollection = null;

                    switch (format) {
                        case "RepositoryId":
                            // The result is cast with as, so data of another type leaves itemGuid
                            // null and the id is skipped.
                            itemGuid = dragEventArgs.Data.GetDataEx("RepositoryId") as Guid?;
                            break;
                        case "RepositoryIdCollection":
                            itemGuidCollection = dragEventArgs.Data.GetDataEx("RepositoryIdCollection")
                                as List<Guid>;
                            break;
                    }

                    // An empty Guid counts as no item.
                    if (itemGuid != null && itemGuid != Guid.Empty) {
                        // KeyStates must equal ControlKey or AltKey alone to copy or link; any
                        // other combination, including none, moves the item.
                        switch (dragEventArgs.KeyStates) {
                            case DragDropKeyStates.ControlKey:
                                var oldCursorControl = Mouse.OverrideCursor;
                                // Shows the wait cursor during the copy, then puts back whatever
                                // override was active before.
                                Mouse.OverrideCursor = Cursors.Wait;
                                directoryViewModel.ProviderViewModel.TryCopyRepositoryItem(itemGuid.Value, directoryViewModel);
                                Mouse.OverrideCursor = oldCursorControl;
                                break;
                            case DragDropKeyStates.AltKey:
                                MakeLink(itemGuid.Value);
                                break;
                            default:
                                directoryViewModel.ProviderViewModel.TryMoveRepositoryItem(itemGuid.Value, directoryViewModel);
                                break;
                        }
                    }

                    // An empty collection does nothing; otherwise each id gets the same copy, link
                    // or move as a single id, in list order.
                    if (itemGuidCollection != null && itemGuidCollection.Any()) {
                        switch (dragEventArgs.KeyStates) {
                            case DragDropKeyStates.ControlKey:
                                var oldCursorControl = Mouse.OverrideCursor;
                                Mouse.OverrideCursor = Cursors.Wait;
                                // The wait cursor is set once around the whole batch, not once per
                                // item.
                                itemGuidCollection.ForEach(g => directoryViewModel.ProviderViewModel.TryCopyRepositoryItem(g, directoryViewModel));
                                Mouse.OverrideCursor = oldCursorControl;
                                break;
                            case DragDropKeyStates.AltKey:
                                itemGuidCollection.ForEach(MakeLink);
                                break;
                            default:
                                itemGuidCollection.ForEach(g => directoryViewModel.ProviderViewModel.TryMoveRepositoryItem(g, directoryViewModel));
                                break;
                        }
                    }
                }
            }
        }

        // Marks each drop that reaches this point as handled, so handlers of the bubbling Drop
        // event are not invoked.
        dragEventArgs.Handled = true;

        // Adds a link with a new id to the dragged item into the target directory; ids that
        // GetItemById cannot resolve are skipped without notice.
        void MakeLink(Guid id)
        {
            var entry = directoryViewModel.ProviderViewModel.GetItemById(id);

            if (entry != null) {
                directoryViewModel.AddLink(Guid.NewGuid(), id, false /* other version: entry.RepositoryItemType == RepositoryItemType.File (no file items here) */);
            }
        }
    }

    private void OnDragOver(object sender, DragEventArgs dragEventArgs)
    {
        // Only the hovered item's mark is set here; OnDragLeave clears it again, and OnDrop clears
        // it on the target directory.
        if ((dragEventArgs.OriginalSource as FrameworkElement)?.DataContext is RepositoryItemBaseViewModel hoverItem) {
            hoverItem.IsDragOverTreeView = true;

            // Drops are refused when the hovered item sits in a quick-access directory, in the
            // favorite folder, or in a machine share folder; returning here skips the effect logic
            // below.
            if (hoverItem.GetParentViewModel()?.UiDirectoryKind == ExplorerDirectoryKind.QuickAccess
                || hoverItem.RepositoryItem.Directory?.ItemId == ConstantId.FavoriteFolderId
                || hoverItem.ProviderViewModel.IsMachineShareFolder(hoverItem.GetParentViewModel())) {
                dragEventArgs.Effects = DragDropEffects.None;
                dragEventArgs.Handled = true;
                return;
            }
        }

        // For repository ids, modifier keys choose the effect: Alt gives Link, else Ctrl gives
        // Copy, else Move, so Alt wins when both are held.
        if (dragEventArgs.Data.GetDataPresent("RepositoryId")
            || dragEventArgs.Data.GetDataPresent("RepositoryIdCollection")) {
            dragEventArgs.Effects = DragDropEffects.None;

            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) {
                dragEventArgs.Effects = DragDropEffects.Link;
            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
                dragEventArgs.Effects = DragDropEffects.Copy;
            }
            else {
                dragEventArgs.Effects = DragDropEffects.Move;
            }
        }
        else if (dragEventArgs.Data.GetDataPresent(DataFormats.FileDrop)) {
            dragEventArgs.Effects = DragDropEffects.None;
            var files = (string[])dragEventArgs.Data.GetData(DataFormats.FileDrop)!;

            if (files is not null) {
                // Copy is shown only if every file has one of the five importable extensions; a
                // single other file refuses the whole drop. An empty list passes All and also
                // shows Copy.
                if (files.All(
                        itm => itm.EndsWith(".smf")
                            || itm.EndsWith(".spef")
                            || itm.EndsWith(".sgsf")
                            || itm.EndsWith(".slsf")
                            || itm.EndsWith(".scaf"))) {
                    dragEventArgs.Effects = DragDropEffects.Copy;
                }
            }
        }

        // Set in every case, including data with neither repository ids nor files, whose Effects
        // is left unchanged by this handler.
        dragEventArgs.Handled = true;
    }

    private void OnDragLeave(object sender, DragEventArgs dragEventArgs)
    {
        // Clears the hover mark of the element the pointer leaves; leaving an element whose data
        // context is not a repository item changes nothing.
        var itemViewModel = (dragEventArgs.OriginalSource as FrameworkElement)?.DataContext as RepositoryItemBaseViewModel;

        if (itemViewModel is not null) {
            itemViewModel.IsDragOverTreeView = false;
        }
    }

    /// <inheritdoc />
    protected override void OnDetaching()
    {
        // Removes the same four subscriptions OnAttached added, including both uses of the shared
        // OnDragOver handler.
        this.AssociatedObject.PreviewDragEnter -= this.OnDragOver;
        this.AssociatedObject.PreviewDragOver  -= this.OnDragOver;
        this.AssociatedObject.PreviewDragLeave -= this.OnDragLeave;
        this.AssociatedObject.PreviewDrop      -= this.OnDrop;
        base.OnDetaching();
    }
}
