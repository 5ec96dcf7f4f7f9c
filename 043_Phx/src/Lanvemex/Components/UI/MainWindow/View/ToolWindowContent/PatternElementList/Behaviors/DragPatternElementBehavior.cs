/*
 * Drags the selected pattern elements out of the attached list view. A left press on a list item
 * arms a drag and records the start point. Once the pointer moves past a small threshold with the
 * button held, each selected element is added twice, as a file entry and as a project entry, to
 * one data object that the view's DragAndDrop helper then drags. Each element is serialized only
 * when a callback asks for its content. A press inside a multi-selection is marked handled, and
 * its selection change is applied on release only if no drag began.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList.Helper;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.PatternElementList;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.PatternElementList.Behaviors;

using Microsoft.Xaml.Behaviors;

internal class DragPatternElementBehavior : Behavior<PatternElementListView>
{
    /// <summary>
    /// Set on a press over a list item and cleared on release; OnMouseMove does nothing while it is
    /// false.
    /// </summary>
    private bool canDrag;
    private Point startMousePosition;

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
        AssociatedObject.MouseMove += OnMouseMove;
        AssociatedObject.PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;
    }

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (AssociatedObject == null)
        {
            return;
        }

        // The press may land on any element inside the item template, so the visual tree is walked
        // up to the enclosing ListBoxItem; a press elsewhere arms nothing.
        var item = VisualHelperClass.FindVisualParent<ListBoxItem>(e.OriginalSource as FrameworkElement);
        if (item?.DataContext is not PatternElementItemWrapperViewModel observablePerson)
        {
            return;
        }

        startMousePosition = e.GetPosition(AssociatedObject);
        canDrag = true;
        hasMoved = false;

        // Only a press on an already selected item, while at least one other item is also
        // selected, is deferred; anything else falls through to normal list selection.
        if (!observablePerson.IsSelected ||
            !observablePerson.ParentViewModel.PatternElements.Any(itm => itm.IsSelected && itm != observablePerson))
        {
            return;
        }

        clickedOnMultiSelection = true;
        // Marking the press handled keeps the list from collapsing the selection to this item, so
        // the whole selection can still be dragged; OnMouseLeftButtonUp applies the deferred
        // change.
        e.Handled = true;
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed)
        {
            return;
        }

        if (!canDrag)
        {
            return;
        }

        // The threshold is compared with the squared distance: an offset of (1, 1) gives 2 and is
        // ignored, while (2, 0) gives 4 and starts the drag, so the pointer must move about 1.73
        // units.
        Vector mouseOffset = e.GetPosition(AssociatedObject) - startMousePosition;
        const double threshold = 3.0;
        if (mouseOffset.LengthSquared > -threshold && mouseOffset.LengthSquared < threshold)
        {
            return;
        }
        
        // The item is looked up again from the current pointer source, so a move over empty list
        // space starts no drag and leaves the drag armed.
        var item = VisualHelperClass.FindVisualParent<ListBoxItem>(e.OriginalSource as FrameworkElement);
        if (item == null)
        {
            return;
        }

        var observablePerson = item.DataContext as PatternElementItemWrapperViewModel;

        if (observablePerson == null)
        {
            return;
        }

        hasMoved = true;
        // Every selected item of the parent list is dragged, not only the one under the pointer;
        // the lazy query is enumerated once by the loop below.
        var others =
            observablePerson.ParentViewModel.PatternElements.Where(itm => itm.IsSelected);

        var dragData = DependencyInjectionFactory.GetInstance<IPhxDataObject>();
        this.AssociatedObject.DragAndDrop.DragAndDropData(dragData);

        var projectGroup = DependencyInjectionFactory.GetInstance<IPatternProjectGroupDescriptor>();
        projectGroup.Source = ProjectSource.Session;
        projectGroup.Version = "2.11.3700.0";

        var fileGroup = DependencyInjectionFactory.GetInstance<IFileGroupDescriptor>();
        foreach (var otherPatternElement in others)
        {
            this.Add(otherPatternElement, fileGroup);
            this.Add(otherPatternElement, projectGroup);
        }

        dragData.SetData(projectGroup);
        dragData.SetData(fileGroup);
        this.AssociatedObject.DragAndDrop.HandlePreviewMouseMove(item, e, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
    }

    /// <summary>
    /// Adds a file entry named after the element with a .spef extension. The thumbnail is taken
    /// now, from the state at drag start, while the element data is exported only when the
    /// consumer's stream is written.
    /// </summary>
    private void Add(
        PatternElementItemWrapperViewModel patternElementVm, IFileGroupDescriptor groupDescriptor)
    {
        byte[] content = ThumbnailSupport.GetThumbnailAsByteArray(patternElementVm.PatternElementLocalViewModel.State);
        var fileDescriptor = groupDescriptor.Create(true);
        fileDescriptor.Name = patternElementVm.PatternElementLocalViewModel.MetaDataViewModel.Name + ".spef";
        fileDescriptor.FileContentAsStream = stream =>
        {
            var delocalizer = DependencyInjectionFactory.GetInstance<IDelocalizer>();
            // The export yields a copy, so the thumbnail metadata goes onto the copy, not the
            // element's own data, and is removed once the copy is saved with the latest schema.
            delocalizer.ExportPatternElement(
                patternElementVm.PatternElementLocalViewModel.PatternElementData, out var patternElementCopy);
            ((ICustomMetaDataBase)patternElementCopy.MetaData).SetCustomMetaData("MetaBlockThumbnailForSaveToStream",
                new CustomMetaDataItem() { Value = content});
            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();

            patternElementCopy.SaveAsFileStream(storageSchema, stream, true, true); 
            ((ICustomMetaDataBase)patternElementCopy.MetaData).RemoveCustomMetaData("MetaBlockThumbnailForSaveToStream");
        };
    }

    /// <summary>
    /// Same export as the file entry, but this callback saves into a MemoryStream and returns its
    /// bytes, and the entry is tagged as a pattern element carrying the element's name.
    /// </summary>
    private void Add(PatternElementItemWrapperViewModel patternElementVm, IPatternProjectGroupDescriptor groupDescriptor)
    {
        var content = ThumbnailSupport.GetThumbnailAsByteArray(patternElementVm.PatternElementLocalViewModel.State);
        var projectDescriptor = groupDescriptor.Create(true);
        projectDescriptor.ProjectKind = PatternProjectKind.PatternElement;
        projectDescriptor.NameOrIdentifier = patternElementVm.PatternElementLocalViewModel.MetaDataViewModel.Name;
        projectDescriptor.RepositoryItemType = RepositoryItemType.PatternElement;
        projectDescriptor.ProjectContentAsByteArray = () =>
        {
            var delocalizer = DependencyInjectionFactory.GetInstance<IDelocalizer>();
            delocalizer.ExportPatternElement(
                patternElementVm.PatternElementLocalViewModel.PatternElementData, out var patternElementCopy);
            ((ICustomMetaDataBase)patternElementCopy.MetaData).SetCustomMetaData("MetaBlockThumbnailForSaveToStream",
                new CustomMetaDataItem() { Value = content});
            using var target = new MemoryStream();
            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            storageSchema.LoadLatestSchema();
            patternElementCopy.SaveAsFileStream(storageSchema, target, true, true);
            ((ICustomMetaDataBase)patternElementCopy.MetaData).RemoveCustomMetaData("MetaBlockThumbnailForSaveToStream");
            return target.ToArray();
        };
    }

    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        #region multi selection

        // A deferred press that did not become a drag gets its selection change now: Ctrl on a
        // selected item deselects it, and any other release clears the ListView's selection and
        // selects only this item.
        if (!hasMoved && clickedOnMultiSelection)
        {
            var item = VisualHelperClass.FindVisualParent<ListBoxItem>(e.OriginalSource as FrameworkElement);

            if (item != null)
            {
                if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && item.IsSelected)
                {
                    item.IsSelected = false;
                }
                else
                {
                    //clear current selected items
                    var listViewSender = VisualHelperClass.FindVisualParent<ListView>(e.OriginalSource as FrameworkElement);
                    listViewSender?.SelectedItems.Clear();

                    item.IsSelected = true;
                }
            }
        }

        #endregion

        clickedOnMultiSelection = false;
        hasMoved = false;

        if (!canDrag)
        {
            return;
        }

        canDrag = false;
    }
    
    bool clickedOnMultiSelection= false;
    bool hasMoved = false;

    protected override void OnDetaching()
    {
        AssociatedObject.PreviewMouseLeftButtonDown -= OnMouseLeftButtonDown;
        AssociatedObject.MouseMove -= OnMouseMove;
        AssociatedObject.PreviewMouseLeftButtonUp -= OnMouseLeftButtonUp;

        base.OnDetaching();
    }
}
