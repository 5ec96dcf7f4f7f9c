/*
 * Keeps a z-index-sorted list of wrapper view models in step with the shape elements of one active
 * single shape, and ties the selected wrapper to the global selection service. When a selection
 * service reports exactly one fabric piece, InitShapeElementsVisualizationThings attaches to that
 * piece's active shape. It unhooks the previous collection, builds the sorted view once,
 * subscribes to the new collection and replays its current items as an Add. From then on,
 * OnShapeElementCollectionChanged mirrors adds and removes into the wrappers, and any other
 * selection count detaches and clears the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using Phx.Components.Business;
using Phx.Components.Business.Contracts;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Messages;
using Phx.Components.UI.GksViews.Common.Resources.ShapeElementsControl;
using Phx.Components.UI.GksViews.Common.Resources.ShapeElements.PinPunch;
using Phx.Components.UI.GksViews.Common.Resources.ShapeElements.SewLine;
using Phx.Components.UI.GksViews.Common.Selection;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.PinPunch;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement.SewLine;
using Phx.Components.ViewModelFactory.Shared.Services;
using Dalranix.Cps.System.Desktop.Infrastructure;

namespace Phx.Components.UI.GksViews.Common.ViewModels;

/// <summary>
/// Describes the constructor for a GKS Main View or a GKS Insert View with hotkey capabilities.
/// </summary>
public abstract partial class GksViewViewModelBase
    : ViewModelBase,
      IHotKeyMouseOverClient,
      IEventAggregatorConsumer<GksTemplateChangeMessage>,
      IEventAggregatorConsumer<TransactionChangedMessage>,
      IFocuslessKeyboardEventReceiver,
      IHotkeyConfigurationGksViewViewModel
{
    #region Internal Variables

    /// <summary>
    /// Static and writable rather than const, so a change here applies to every instance at once.
    /// </summary>
    internal static double ZoomChangeFactor = 1.25;

    #endregion

    #region Properties

    public ShapeElementDataWrapperViewModel CurrentSelectedShapeElementDataWrapperViewModel
    {
        get => currentSelectedShapeElementDataWrapperViewModel;
        // The field is stored only when the value agrees with the selection service. A non-null
        // wrapper whose element is not selected makes that element the sole selection and returns
        // with the field unchanged. Null with an empty selection assigns a fresh empty list and
        // also returns unchanged. Null with a non-empty selection, or a wrapper whose element is
        // already selected, is stored and notified.
        set
        {
            if (currentSelectedShapeElementDataWrapperViewModel == value)
            {
                // do nothing
                return;
            }

            if (value == null)
            {
                if (!GlobalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItems.Any())
                {
                    GlobalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItems = [];
                    return;
                }
            }
            else if (!GlobalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItems
                         .Contains(value.ShapeElementDataViewModel))
            {
                GlobalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItems =
                    [value.ShapeElementDataViewModel];

                return;
            }

            currentSelectedShapeElementDataWrapperViewModel = value;
            OnAutoPropertyChanged();
        }
    }

    public string ShapeElementListTitle
    {
        get
        {
            // With a fabric piece present, the title becomes the translated text, " - " and the
            // piece description, for example "Elements - Sleeve"; otherwise only the translated
            // text is returned.
            if (CurrentActiveSingleShapeDataViewModel?.FabricPieceViewModel is not null)
            {
                return Translation["ShapeView_ShapeElementsList_Title"].ToString() + " - " +
                       CurrentActiveSingleShapeDataViewModel.FabricPieceViewModel.Description;
            }

            return Translation["ShapeView_ShapeElementsList_Title"].ToString();
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Feedback is given only when both the dragged data and the item under the pointer are shape
    /// element view models; any other drag leaves dropInfo as it arrived.
    /// </summary>
    public void DragOver(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
    {
        if (dropInfo.Data is IShapeElementDataViewModel && dropInfo.TargetItem is IShapeElementDataViewModel)
        {
            dropInfo.DropTargetAdorner = GongSolutions.Wpf.DragDrop.DropTargetAdorners.Insert;
            dropInfo.Effects = DragDropEffects.Move;
        }
    }

    public void Drop(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
    {
    }
    #endregion

    #region Protected Methods

    /// <summary>
    /// Inits the thing needed for showing the <see cref="IShapeElementDataViewModel" />.
    /// </summary>
    /// <param name="singleShapeDataViewModel">The single shape data view model.</param>
    protected void InitShapeElementsVisualizationThings(ISingleShapeDataViewModel singleShapeDataViewModel)
    {
        // Only a different shape drops the old subscription and the wrappers; the same shape
        // passed again keeps its wrappers, and the replay below adds nothing twice.
        if (!ReferenceEquals(CurrentActiveSingleShapeDataViewModel, singleShapeDataViewModel))
        {
            CurrentActiveSingleShapeDataViewModel?.ShapeElementCollection?
                .RemoveCollectionChanged(new NotifyCollectionChangedEventHandler(OnShapeElementCollectionChanged));
            ShapeElementDataWrapperViewModels.Clear();
        }

        // Null is accepted and leaves the list detached and empty when the shape changed.
        CurrentActiveSingleShapeDataViewModel = singleShapeDataViewModel;

        // no need to go further from here if there is no active shape
        if (CurrentActiveSingleShapeDataViewModel is null)
        {
            return;
        }

        // init the collection view & it's sorting
        if (ShapeElementItemsView is null)
        {
            // Built once over the same wrapper collection, so it survives shape switches and keeps
            // its sort settings.
            ShapeElementItemsView = new ListCollectionView(ShapeElementDataWrapperViewModels);

            ShapeElementDataWrapperViewModel defaultItem = null;
            // x holds the same property path as the sort description and is reused as the live
            // sorting property.
            var x = Property.NameOf(() => defaultItem.ShapeElementDataViewModel.ZIndex);
            var sd = new SortDescription(
                Property.NameOf(() => defaultItem.ShapeElementDataViewModel.ZIndex),
                ListSortDirection.Ascending);

            ShapeElementItemsView.SortDescriptions.Add(sd);

            // if the collection supports live sorting, subscribe to changes
            if (ShapeElementItemsView.CanChangeLiveSorting)
            {
                // With live sorting, a wrapper moves in the view when its element's ZIndex
                // changes, not only when items are added.
                ShapeElementItemsView.LiveSortingProperties
                    .Add(x);
                ShapeElementItemsView.IsLiveSorting = true;
            }
        }

        // initial refresh
        CurrentActiveSingleShapeDataViewModel.ShapeElementCollection
            .RemoveCollectionChanged(new NotifyCollectionChangedEventHandler(OnShapeElementCollectionChanged));

        // Removing the handler right before adding it is meant to keep repeated calls for the same
        // shape from stacking subscriptions.
        CurrentActiveSingleShapeDataViewModel?.ShapeElementCollection?
            .AddCollectionChanged(new NotifyCollectionChangedEventHandler(OnShapeElementCollectionChanged));

        // this needed to add items to shape element wrappers without duplication
        OnShapeElementCollectionChanged(
            null,
            new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add,
                CurrentActiveSingleShapeDataViewModel?.ShapeElementCollection));
    }

    /// <summary>
    /// Only Add and Remove are handled; Replace, Move and Reset events change nothing in the
    /// wrapper list. Example: wrappers for A and B exist and an Add arrives with A, B and C, so
    /// only C gets a new wrapper.
    /// </summary>
    protected void OnShapeElementCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            {
                if (e.NewItems is null)
                {
                    break;
                }

                // Items of any other type in the event are skipped silently.
                foreach (var item in e.NewItems.OfType<IShapeElementDataViewModel>())
                {
                    // A linear scan per new item, matched by reference comparison, so adding n
                    // items to m wrappers costs about n times m checks.
                    if (ShapeElementDataWrapperViewModels.All(m => m.ShapeElementDataViewModel != item))
                    {
                        ShapeElementDataWrapperViewModels.Add(
                            new ShapeElementDataWrapperViewModel(this, item));
                    }
                }

                break;
            }

            case NotifyCollectionChangedAction.Remove:
            {
                if (e.OldItems is null)
                {
                    break;
                }

                foreach (var item in e.OldItems.OfType<IShapeElementDataViewModel>())
                {
                    // Removal matches with Equals and drops only the first matching wrapper for
                    // each removed item.
                    var viewModel =
                        ShapeElementDataWrapperViewModels.FirstOrDefault(
                            m => m.ShapeElementDataViewModel.Equals(item));

                    if (viewModel is not null)
                    {
                        ShapeElementDataWrapperViewModels.Remove(viewModel);
                    }
                }

                break;
            }
        }
    }

    /// <summary>
    /// Filter predicate: true for wrappers whose element is not of type Base, and false for Base
    /// elements and for any object that is not a wrapper.
    /// </summary>
    protected bool SkipBaseShapeElementFilter(object item)
    {
        if (item is ShapeElementDataWrapperViewModel viewModel)
        {
            return !viewModel.ShapeElementDataViewModel.ShapeElementType.Equals(ShapeElementType.Base);
        }

        return false;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Called when [shape element selection changed].
    /// Send a notification to deselect the collection view wrappers.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
    private void MixedItemSelectionServiceOnSelectionChanged(object sender, EventArgs e)
    {
        // Events from senders other than a SelectionService are ignored.
        if (sender is not SelectionService svc)
        {
            return;
        }

        var fpItems = svc.SelectedItems
            .OfType<GksFabricPieceViewModel>()
            .ToList();

        // Exactly one selected fabric piece attaches its active shape; zero pieces or several
        // pieces detach, so the list shows only one piece at a time.
        if (fpItems.Count == 1)
        {
            // single select - attach items collection
            InitShapeElementsVisualizationThings(fpItems.FirstOrDefault()?.ActiveGksSingleShapeViewModel
                .SingleShapeDataViewModel);
        }
        else
        {
            // multi select detach collection
            CurrentActiveSingleShapeDataViewModel?.ShapeElementCollection
                .RemoveCollectionChanged(new NotifyCollectionChangedEventHandler(OnShapeElementCollectionChanged));

            // Clearing the wrappers and nulling the active shape makes the next single selection
            // count as a shape change in InitShapeElementsVisualizationThings.
            ShapeElementDataWrapperViewModels.Clear();
            CurrentActiveSingleShapeDataViewModel = null;
        }
    }
    #endregion
}
