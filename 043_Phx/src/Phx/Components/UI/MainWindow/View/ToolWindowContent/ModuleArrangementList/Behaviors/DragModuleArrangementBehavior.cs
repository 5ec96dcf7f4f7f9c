/*
 * Lets the user drag the selected module arrangements out of the list view as both file entries
 * and pattern project entries. The three mouse handlers share the canDrag, startMousePosition,
 * clickedOnMultiSelection and hasMoved fields. A press records the start point and arms the drag,
 * and a move past a small threshold packages every selected item into a data object and hands it
 * to the view's drag-and-drop helper. A release either applies a selection change that the press
 * held back or just disarms. Each item's content is exported through delegates, so serialization
 * runs only when those delegates are invoked.
 */
using System;
using System.Collections.Generic;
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
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList.Helper;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ModuleArrangementList;
using Microsoft.Xaml.Behaviors;

namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.ModuleArrangementList.Behaviors
{
  internal class DragModuleArrangementBehavior : Behavior<ModuleArrangementListView>
  {
    /// <summary>
    /// Set on a press over an arrangement item and cleared on release; mouse moves are ignored
    /// while it is false.
    /// </summary>
    private bool canDrag;
    private Point startMousePosition;
    /// <summary>
    /// True when the press landed on an item that already belongs to a multi-item selection; the
    /// selection change for that click is then deferred until release.
    /// </summary>
    private bool clickedOnMultiSelection;
    /// <summary>
    /// Records whether a drag started since the press, so the release can tell a click from a drag.
    /// </summary>
    private bool hasMoved;

    /// <summary>
    /// Uses preview events for press and release so this behavior sees them before the list's own
    /// selection handling; OnDetaching removes the same three handlers.
    /// </summary>
    protected override void OnAttached()
    {
      base.OnAttached();
      this.AssociatedObject.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.OnMouseLeftButtonDown);
      this.AssociatedObject.MouseMove += new MouseEventHandler(this.OnMouseMove);
      this.AssociatedObject.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(this.OnMouseLeftButtonUp);
    }

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (this.AssociatedObject == null)
        return;
      // Walks up from the clicked element to its list item; a click outside an item, or on an item
      // whose data context isn't an arrangement wrapper, leaves the drag disarmed.
      ListBoxItem parentObject = ((e.OriginalSource as FrameworkElement).FindVisualParent<ListBoxItem>(-1) as ListBoxItem);
      if (!(parentObject?.DataContext is ModuleArrangementItemWrapperViewModel dataContext))
        return;
      this.startMousePosition = e.GetPosition((IInputElement) this.AssociatedObject);
      this.canDrag = true;
      this.hasMoved = false;
      // Leaves the press to the list unless the clicked item is selected and at least one other
      // item is selected too.
      if (!dataContext.IsSelected || !dataContext.ParentViewModel.KnittingElementItemWrapperViewModelsInPattern.Any<ModuleArrangementItemWrapperViewModel>((Func<ModuleArrangementItemWrapperViewModel, bool>) (itm =>
      {
        if (itm.IsSelected)
          return itm != dataContext;
        return false;
      })))
        return;
      this.clickedOnMultiSelection = true;
      // Marking the event handled keeps the list from collapsing the selection to the clicked item
      // on press, so the whole selection can be dragged.
      e.Handled = true;
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
      if (e.LeftButton != MouseButtonState.Pressed || !this.canDrag)
        return;
      ListBoxItem parentObject = (e.OriginalSource as FrameworkElement).FindVisualParent<ListBoxItem>(-1) as ListBoxItem;
      if (parentObject == null)
        return;
      // The drag starts only once the squared distance from the press point reaches 3; a move of
      // (1, 1) gives 2 and is ignored, while a move of (1, 2) gives 5 and starts the drag.
      double lengthSquared = (e.GetPosition((IInputElement) this.AssociatedObject) - this.startMousePosition).LengthSquared;
      if ((double) lengthSquared > -3.0 && (double) lengthSquared < 3.0 || !(parentObject.DataContext is ModuleArrangementItemWrapperViewModel dataContext))
        return;
      this.hasMoved = true;
      // Every selected item in the parent view model is dragged, not just the one under the
      // pointer.
      ModuleArrangementItemWrapperViewModel[] array = dataContext.ParentViewModel.KnittingElementItemWrapperViewModelsInPattern.Where<ModuleArrangementItemWrapperViewModel>((Func<ModuleArrangementItemWrapperViewModel, bool>) (itm => itm.IsSelected)).ToArray<ModuleArrangementItemWrapperViewModel>();
      if (!((IEnumerable<ModuleArrangementItemWrapperViewModel>) array).Any<ModuleArrangementItemWrapperViewModel>())
      {
        // With nothing selected no drag starts, and clearing hasMoved lets the release be treated
        // as a click.
        this.hasMoved = false;
      }
      else
      {
        IPhxDataObject instance = DependencyInjectionFactory.GetInstance<IPhxDataObject>();
        this.AssociatedObject.DragAndDrop.DragAndDropData(instance);
        IPatternProjectGroupDescriptor groupDescriptor = DependencyInjectionFactory.GetInstance<IPatternProjectGroupDescriptor>();
        groupDescriptor.Source = ProjectSource.Pattern;
        groupDescriptor.Version = "2.11.3700.0";
        IFileGroupDescriptor groupDescriptor1 = DependencyInjectionFactory.GetInstance<IFileGroupDescriptor>();
        // Each selected item gets one entry in the file group and one in the pattern project
        // group, so the drop target can take whichever format it understands.
        foreach (ModuleArrangementItemWrapperViewModel moduleArrangementItemWrapperViewModel in array)
        {
          this.Add(moduleArrangementItemWrapperViewModel, groupDescriptor1);
          this.Add(moduleArrangementItemWrapperViewModel, groupDescriptor);
        }
        instance.SetData(groupDescriptor);
        instance.SetData(groupDescriptor1);
        this.AssociatedObject.DragAndDrop.HandlePreviewMouseMove((object) parentObject, e, DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Link);
      }
    }

    /// <summary>
    /// Adds a file entry named after the item with a .smaf suffix. The thumbnail bytes are taken
    /// now, while the arrangement is exported and written into the given stream only when the
    /// delegate is invoked.
    /// </summary>
    private void Add(ModuleArrangementItemWrapperViewModel moduleArrangementItemWrapperViewModel, IFileGroupDescriptor groupDescriptor)
    {
      byte[] thumbnailAsByteArray = ThumbnailSupport.GetThumbnailAsByteArray(moduleArrangementItemWrapperViewModel.ModuleArrangementViewModelBase.ModuleArrangementData.StateData);
      IFileDescriptor fileDescriptor = groupDescriptor.Create(true);
      fileDescriptor.Name = moduleArrangementItemWrapperViewModel.Name + ".smaf";
      fileDescriptor.FileContentAsStream = (Action<Stream>) (stream =>
      {
        DependencyInjectionFactory.GetInstance<IDelocalizer>().ExportModuleArrangement(moduleArrangementItemWrapperViewModel.ModuleArrangementViewModelBase.ModuleArrangementData, out IModuleArrangementData exportedData);
        // The thumbnail is attached as custom metadata only for this save and is removed again
        // right after it.
        exportedData.MetaData.SetCustomMetaData("MetaBlockThumbnailForSaveToStream", new CustomMetaDataItem()
        {
          Value = (object) thumbnailAsByteArray
        });
        IStorageSchema instance = DependencyInjectionFactory.GetInstance<IStorageSchema>();
        instance.LoadLatestSchema();
        exportedData.SaveAsFileStream(instance, stream, true, true);
        exportedData.MetaData.RemoveCustomMetaData("MetaBlockThumbnailForSaveToStream");
      });
    }

    /// <summary>
    /// Adds a pattern project entry of the module arrangement kind; its delegate exports the
    /// arrangement into a memory stream with the thumbnail metadata attached just for that save and
    /// returns the resulting bytes.
    /// </summary>
    private void Add(ModuleArrangementItemWrapperViewModel moduleArrangementItemWrapperViewModel, IPatternProjectGroupDescriptor groupDescriptor)
    {
      byte[] thumbnailAsByteArray = ThumbnailSupport.GetThumbnailAsByteArray(moduleArrangementItemWrapperViewModel.ModuleArrangementViewModelBase.ModuleArrangementData.StateData);
      IPatternProjectDescriptor projectDescriptor = groupDescriptor.Create(true);
      projectDescriptor.ProjectKind = PatternProjectKind.ModuleArrangement;
      projectDescriptor.NameOrIdentifier = moduleArrangementItemWrapperViewModel.Name;
      projectDescriptor.RepositoryItemType = RepositoryItemType.ModuleArrangement;
      projectDescriptor.ProjectContentAsByteArray = (Func<byte[]>) (() =>
      {
        DependencyInjectionFactory.GetInstance<IDelocalizer>().ExportModuleArrangement(moduleArrangementItemWrapperViewModel.ModuleArrangementViewModelBase.ModuleArrangementData, out IModuleArrangementData exportedData);
        exportedData.MetaData.SetCustomMetaData("MetaBlockThumbnailForSaveToStream", new CustomMetaDataItem()
        {
          Value = (object) thumbnailAsByteArray
        });
        using (MemoryStream memoryStream = new MemoryStream())
        {
          IStorageSchema instance = DependencyInjectionFactory.GetInstance<IStorageSchema>();
          instance.LoadLatestSchema();
          exportedData.SaveAsFileStream(instance, (Stream) memoryStream, true, true);
          exportedData.MetaData.RemoveCustomMetaData("MetaBlockThumbnailForSaveToStream");
          return memoryStream.ToArray();
        }
      });
    }

    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      // A release without a drag, after a press on a multi-selection, applies the selection change
      // that the press suppressed.
      if (!this.hasMoved && this.clickedOnMultiSelection)
      {
        ListBoxItem parentObject = (e.OriginalSource as FrameworkElement).FindVisualParent<ListBoxItem>(-1) as ListBoxItem;
        if (parentObject != null)
        {
          // Ctrl-click on a selected item removes it from the selection; any other click clears
          // the list's selection and selects only this item.
          if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && parentObject.IsSelected)
          {
            parentObject.IsSelected = false;
          }
          else
          {
            ((e.OriginalSource as FrameworkElement).FindVisualParent<ListView>(-1) as ListBox)?.SelectedItems.Clear();
            parentObject.IsSelected = true;
          }
        }
      }
      // Both flags are reset on every release so the next press starts fresh.
      this.clickedOnMultiSelection = false;
      this.hasMoved = false;
      if (!this.canDrag)
        return;
      this.canDrag = false;
    }

    protected override void OnDetaching()
    {
      this.AssociatedObject.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(this.OnMouseLeftButtonDown);
      this.AssociatedObject.MouseMove -= new MouseEventHandler(this.OnMouseMove);
      this.AssociatedObject.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(this.OnMouseLeftButtonUp);
      base.OnDetaching();
    }
  }
}
