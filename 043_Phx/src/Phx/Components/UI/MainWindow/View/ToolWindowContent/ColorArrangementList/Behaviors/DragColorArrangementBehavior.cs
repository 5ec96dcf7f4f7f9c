/*
 * Lets the user drag the selected colour arrangements out of the list without losing a
 * multi-selection when the drag starts on it. A press on a list row records the start point. A
 * move past a small threshold packs every selected item twice into one drag data object: once as a
 * named file whose bytes are written on demand, and once as a pattern-project entry. A release
 * without movement applies the selection change that the press held back. The three mouse handlers
 * share the canDrag, hasMoved and clickedOnMultiSelection flags, so they depend on the press,
 * move, release order.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ColorArrangementList;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.KnittingElementList.Helper;

namespace Phx.Components.UI.MainWindow.View.ToolWindowContent.ColorArrangementList.Behaviors;

internal class DragColorArrangementBehavior : Behavior<ColorArrangementsListView>
{
    /// <summary>
    /// Set by a press on a list row and cleared on release; a move without it never starts a drag.
    /// </summary>
    private bool canDrag;
    private Point startMousePosition;
    /// <summary>
    /// True when the press landed on one of several selected rows; that press was marked handled so
    /// the list keeps the whole selection for dragging.
    /// </summary>
    private bool clickedOnMultiSelection;
    /// <summary>
    /// Becomes true once a move passes the threshold and the drag begins, so the release leaves the
    /// selection as it is.
    /// </summary>
    private bool hasMoved;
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
            return;
        // The press may hit any element inside a row, so the row is found by walking up the visual
        // tree; a press outside any row, or on a row with another data context, starts no drag.
        var clickedElement = VisualHelperClass.FindVisualParent<ListBoxItem>(e.OriginalSource as FrameworkElement)?.DataContext;
        var viewModel = clickedElement as ColorArrangementItemWrapperViewModel;
        if (viewModel == null)
            return;

        startMousePosition = e.GetPosition(AssociatedObject);
        canDrag = true;
        hasMoved = false;
        // Only an already selected row with at least one other selected row counts as a
        // multi-selection; handling the press stops the list from reducing the selection to this
        // one row before the drag can start.
        if (viewModel.IsSelected && viewModel.ParentViewModel.ColorArrangementItemWrapperViewModels.Any(itm => itm.IsSelected && itm != viewModel))
        {
            clickedOnMultiSelection = true;
            e.Handled = true;
        }
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed)
            return;

        if (!canDrag)
            return;
        var listViewItem = VisualHelperClass.FindVisualParent<ListBoxItem>(e.OriginalSource as FrameworkElement);
        if (listViewItem == null)
            return;
        var diff = e.GetPosition(AssociatedObject) - startMousePosition;
        // Moves whose squared distance from the press point is below 3 are ignored; for example a
        // move of (1, 1) gives 2 and is ignored, while (2, 0) gives 4 and starts the drag.
        if (diff.LengthSquared is > -3 and < 3)
            return;
        if (listViewItem.DataContext is not ColorArrangementItemWrapperViewModel cAiwvom) return;
        hasMoved = true;

        // Every selected row of the parent list is dragged, not only the row under the mouse; with
        // nothing selected hasMoved is reset, so the release still handles the selection.
        var selected = cAiwvom.ParentViewModel.ColorArrangementItemWrapperViewModels.Where(itm => itm.IsSelected).ToArray();
        if (!selected.Any())
        {
            hasMoved = false;
            return;
        }
        // One data object carries both descriptors so a drop target can take whichever format it
        // understands.
        var data = DependencyInjectionFactory.GetInstance<IPhxDataObject>();
        AssociatedObject.DragAndDrop.DragAndDropData(data);
        IPatternProjectGroupDescriptor patternProjectGroupDescriptor = DependencyInjectionFactory.GetInstance<IPatternProjectGroupDescriptor>();
        patternProjectGroupDescriptor.Source = ProjectSource.Project;
        patternProjectGroupDescriptor.Version = "2.11.3700.0";
        IFileGroupDescriptor fileGroupDescriptor = DependencyInjectionFactory.GetInstance<IFileGroupDescriptor>();

        // Each item is added to both descriptors in the same order, giving one file and one
        // project entry per selected item.
        foreach (var colorArrangementItemWrapperViewModel in selected)
        {
            Add(colorArrangementItemWrapperViewModel, fileGroupDescriptor);
            Add(colorArrangementItemWrapperViewModel, patternProjectGroupDescriptor);
        }

        data.SetData(patternProjectGroupDescriptor);
        data.SetData(fileGroupDescriptor);

        // Runs on every move past the threshold, so the data object is rebuilt each time before it
        // goes to the drag helper with copy, move and link allowed.
        AssociatedObject.DragAndDrop.HandlePreviewMouseMove(listViewItem, e, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
    }
    /// <summary>
    /// Describes one item as a .scaf file; the thumbnail is taken now, while the content is only
    /// produced when the drop target asks for the stream.
    /// </summary>
    private void Add(ColorArrangementItemWrapperViewModel colorArrangementItemWrapperViewModel, IFileGroupDescriptor groupDescriptor)
    {
        var thumbnail = ThumbnailSupport.GetThumbnailAsByteArray(colorArrangementItemWrapperViewModel.ColorArrangementViewModelBase.ColorArrangementData.StateData);   
        var file = groupDescriptor.Create(true);
        file.Name = colorArrangementItemWrapperViewModel.Name + ".scaf";
        file.FileContentAsStream = (stream) =>
        {
            IColorArrangementData backupData;
            // The exported data comes back through the out parameter; the thumbnail is added to
            // its metadata just for the save and removed again afterwards.
            DependencyInjectionFactory.GetInstance<IDelocalizer>().ExportColorArrangement(colorArrangementItemWrapperViewModel.ColorArrangementViewModelBase.ColorArrangementData, out backupData);
            backupData.MetaData.SetCustomMetaData("MetaBlockThumbnailForSaveToStream", new CustomMetaDataItem {Value = thumbnail});
            IStorageSchema persistenceSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            persistenceSchema.LoadLatestSchema();
            backupData.SaveAsFileStream(persistenceSchema, stream, true, true);
            backupData.MetaData.RemoveCustomMetaData("MetaBlockThumbnailForSaveToStream");
        };
    }
    /// <summary>
    /// Builds the same content as the file variant, but registers it as a colour-arrangement
    /// knitting element whose bytes are written to a memory stream when requested.
    /// </summary>
    private void Add(ColorArrangementItemWrapperViewModel colorArrangementItemWrapperViewModel, IPatternProjectGroupDescriptor groupDescriptor)
    {
        var thumbnail = ThumbnailSupport.GetThumbnailAsByteArray(colorArrangementItemWrapperViewModel.ColorArrangementViewModelBase.ColorArrangementData.StateData); 
        var ikeItem = groupDescriptor.Create(true);
        ikeItem.ProjectKind = PatternProjectKind.KnittingElement;
        ikeItem.NameOrIdentifier = colorArrangementItemWrapperViewModel.Name;
        ikeItem.RepositoryItemType = RepositoryItemType.ColorArrangement;
        ikeItem.ProjectContentAsByteArray = () =>
        {
            IColorArrangementData backupData;
            DependencyInjectionFactory.GetInstance<IDelocalizer>().ExportColorArrangement(colorArrangementItemWrapperViewModel.ColorArrangementViewModelBase.ColorArrangementData, out backupData);
            backupData.MetaData.SetCustomMetaData("MetaBlockThumbnailForSaveToStream", new CustomMetaDataItem {Value = thumbnail});
            using (var stream = new MemoryStream())
            {
                IStorageSchema persistenceSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                persistenceSchema.LoadLatestSchema();
                backupData.SaveAsFileStream(persistenceSchema, stream, true, true);
                backupData.MetaData.RemoveCustomMetaData("MetaBlockThumbnailForSaveToStream");
                // ToArray returns only the bytes written, without any trailing buffer space.
                return stream.ToArray();
            }
        };
    }

    /// <summary>
    /// Applies the held-back selection change only for a plain click on a multi-selection. With
    /// Ctrl held, a selected row is deselected, and an unselected row clears the list and selects
    /// only itself. Without Ctrl, the selection collapses to the clicked row.
    /// </summary>
    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (!hasMoved && clickedOnMultiSelection)
        {
            var listViewItem = VisualHelperClass.FindVisualParent<ListBoxItem>(e.OriginalSource as FrameworkElement);

            if (listViewItem != null)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) ||
                    Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (listViewItem.IsSelected)
                    {
                        listViewItem.IsSelected = false;
                    }
                    else
                    {
                        var listView = VisualHelperClass.FindVisualParent<System.Windows.Controls.ListView>(e.OriginalSource as FrameworkElement);
                        listView?.SelectedItems.Clear();
                        listViewItem.IsSelected = true;
                    }
                }
                else
                {
                    var listView = VisualHelperClass.FindVisualParent<System.Windows.Controls.ListView>(e.OriginalSource as FrameworkElement);
                    listView?.SelectedItems.Clear();

                    listViewItem.IsSelected = true;
                }
            }
        }
        // The flags are reset on every release so that state from one gesture never carries into
        // the next.
        clickedOnMultiSelection = false;
        hasMoved = false;
        if (canDrag == false) return;
        canDrag = false;
    }

    /// <summary>
    /// Unhooks the same three handlers that OnAttached added, while AssociatedObject is still set.
    /// </summary>
    protected override void OnDetaching()
    {
        AssociatedObject.PreviewMouseLeftButtonDown -= OnMouseLeftButtonDown;
        AssociatedObject.MouseMove -= OnMouseMove;
        AssociatedObject.PreviewMouseLeftButtonUp -= OnMouseLeftButtonUp;
        base.OnDetaching();
    }
}
