/*
 * Presents a multi-step widening of a shape line node for binding, mirroring its data item's
 * widening items as a list of item view models and exposing its filling knitting action with
 * inheritance. The constructor subscribes to the data item's events, replays the existing items as
 * Added changes and, when a main line exists, listens to the main line's multi-step widening. The
 * effective default filling is the main line's filling for a sub-line whose main line has one set,
 * otherwise the value from the default shape line values. Three lazily built view models depend on
 * these keys and are cleared or updated when the own filling, the default or the main line's
 * filling changes. Setters only open transactions; the notifications come back through the data
 * item's Changed event and are forwarded to ItemChanged, which sub-lines subscribe to.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Extensions;

#endregion

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;

public class MultiStepWideningRefViewModel : BaseNodeViewModel, IMultiStepWideningRefViewModel
{
    public MultiStepWideningRefViewModel(TableItemShapeLineViewModel parentViewModel,
        IDefaultShapeLineValuesViewModel defaultShapeLineValuesViewModel, IMultiStepWideningRef dataItem) : base(
        parentViewModel, defaultShapeLineValuesViewModel)
    {
        DataItem = dataItem;
        DataItem.Changed += OnMultiStepWideningChanged;
        // Item additions, removals and calculation take-overs all reach the view model list
        // through OnCollectionChanged.
        DataItem.ItemsCollectionChanged += OnCollectionChanged;
        MultiStepWideningItems = new AsyncObservableCollection<IMultiStepWideningItemRefViewModel>();
        // Consumers get a read-only view over the same list, so they see each addition and removal
        // but cannot change the list themselves.
        MultiStepWideningItemCollection = new ReadOnlyObservableCollection<IMultiStepWideningItemRefViewModel>(
            MultiStepWideningItems);

        // Runs the current items through the Added path so that the first fill uses the same code
        // as later additions; it needs the list created just above.
        DataItem.MultiStepWideningItems.ForEach(itm =>
            OnCollectionChanged(null,
                new EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>(
                    MultiStepWideningItemsChangeType.Added, itm)));

        // Without a main line no subscription is made, and Cleanup makes a matching null check
        // before unsubscribing.
        if (MainLine is not null)
            MainLine.MultiStepWideningViewModel.ItemChanged += OnMultiStepWideningMainLineChanged;
    }

    public IMultiStepWideningRef DataItem { get; }

    public IKnittingActionViewModelBase DefaultFillingKnittingActionViewModel
    {
        get
        {
            // Cached until a filling change, a change of the inherited default or Cleanup clears
            // it.
            if (_defaultFillingKnittingActionViewModel is null)
                _defaultFillingKnittingActionViewModel =
                    RepositoryCollectionViewModel.GetKnittingActionItemViewModel(DefaultFillingUnionKeyOrId);

            return _defaultFillingKnittingActionViewModel;
        }
    }

    /// <summary>
    /// Created on first read from the current own and default keys; afterwards the change handlers
    /// update its keys in place rather than rebuilding it.
    /// </summary>
    public IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel
        FillingKnittingActionIdentifierWithInheritanceViewModel
    {
        get
        {
            if (_fillingKnittingActionIdentifierWithInheritanceViewModel is null)
                _fillingKnittingActionIdentifierWithInheritanceViewModel =
                    new KnittingActionIdentifierWithInheritanceAndPatternElementViewModel(
                        RepositoryCollectionViewModel, FillingUnionKeyOrId, DefaultFillingUnionKeyOrId, null,
                        Key16.Empty);

            return _fillingKnittingActionIdentifierWithInheritanceViewModel;
        }
    }

    public UnionKeKeyOrId DefaultFillingUnionKeyOrId
    {
        get
        {
            // vom nicht Hauptmwr-> mglw. Wert aus Hauptmwr verwenden
            if (ParentViewModel.IsSubLine && MainLine?.MultiStepWideningViewModel.FillingUnionKeyOrId is not null)
                return MainLine.MultiStepWideningViewModel.FillingUnionKeyOrId.Value;

            // ansonsten aus dem Default-Wert 
            return DefaultShapeLineValuesViewModel.MultiStepWideningFillingUnionKeyOrId;
        }
    }

    public IKnittingActionViewModelBase FillingKnittingActionViewModel
    {
        get
        {
            // With no own filling set this returns null, and the default filling has to be read
            // from DefaultFillingKnittingActionViewModel instead.
            if (FillingUnionKeyOrId.HasValue)
            {
                if (_knittingActionViewModelBase == null)
                    _knittingActionViewModelBase = RepositoryCollectionViewModel.GetKnittingActionItemViewModel(
                        FillingUnionKeyOrId.Value);

                return _knittingActionViewModelBase;
            }

            return null;
        }
    }


    // PropertyChanged-Event wird über OnMultiStepWideningChanged ausgelöst 
    public UnionKeKeyOrId? FillingUnionKeyOrId
    {
        get => DataItem.FillingUnionKeyOrId;
        set
        {
            if (FillingUnionKeyOrId != value)
                TransactionManagerHelper.UseTransaction(TransactionId.SetMultiStepWideningFillingUnionKeyOrId,
                    delegate { return DataItem.FillingUnionKeyOrId = value; });
        }
    }

    /// <summary>
    /// The value lives on the parent line's fade-out view model, so reading and writing it here
    /// acts on that shared value.
    /// </summary>
    public UnionKeyOrId? FillingPatternElementKeyOrId
    {
        get => ParentViewModel.FadeOutViewModel.FillingPatternElementKeyOrId;
        set
        {
            if (FillingPatternElementKeyOrId != value)
                TransactionManagerHelper.UseTransaction(TransactionId.SetFillingPatternElementKeyOrIdToFadeOutVM,
                    delegate { return ParentViewModel.FadeOutViewModel.FillingPatternElementKeyOrId = value; });
        }
    }

    public UnionKeyOrId DefaultPatternElementKeyOrId
    {
        get
        {
            // vom nicht Hauptmwr-> mglw. Wert aus Hauptmwr verwenden
            if (ParentViewModel.IsSubLine && MainLine?.FadeOutViewModel.FillingPatternElementKeyOrId is not null)
                return MainLine.FadeOutViewModel.FillingPatternElementKeyOrId.Value;

            // ansonsten aus dem Default-Wert
            return DefaultShapeLineValuesViewModel.FadeOutFillingPatternElementKeyOrId;
        }
    }

    public bool IsAutomatic
    {
        get => DataItem.IsAutomatic;
        set
        {
            if (IsAutomatic != value)
                TransactionManagerHelper.UseTransaction(TransactionId.Ausschwang_SetIsAutomatic, delegate
                {
                    return DataItem.IsAutomatic = value;
                });
        }
    }

    public ReadOnlyObservableCollection<IMultiStepWideningItemRefViewModel> MultiStepWideningItemCollection { get; set; }
    internal AsyncObservableCollection<IMultiStepWideningItemRefViewModel> MultiStepWideningItems { get; set; }
    /// <summary>
    /// Only the concrete type exposes DataItem, which the Removed case needs for matching wrappers
    /// to data items.
    /// </summary>
    internal IEnumerable<MultiStepWideningItemRefViewModel> MyItems => MultiStepWideningItems.OfType<MultiStepWideningItemRefViewModel>();

    public IMultiStepWideningItemRef CreateMultiStepWideningItem()
    {
        return DataItem.CreateMultiStepWideningItem();
    }

    /// <summary>
    /// The item view model list is not touched here; it changes only when the data item raises
    /// ItemsCollectionChanged.
    /// </summary>
    public void AddMultiStepWideningItem(IMultiStepWideningItemRef item)
    {
        DataItem.AddMultiStepWideningItem(item);
    }

    public void DeleteMultiStepWideningItem(IMultiStepWideningItemRef item)
    {
        DataItem.DeleteMultiStepWideningItem(item);
    }

    public void DeleteMultiStepWideningItem(IMultiStepWideningItemRefViewModel item)
    {
        // Only the concrete view model carries the data item needed for deletion, so any other
        // implementation of the interface is left alone.
        if (item is MultiStepWideningItemRefViewModel itemRefViewModel)
            DataItem.DeleteMultiStepWideningItem(itemRefViewModel.DataItem);
    }

    public event EventHandler<EventArgs<MultiStepWideningRefProperties>> ItemChanged
    {
        add { _itemChangedUiWeakEvent.Add(value); }
        remove { _itemChangedUiWeakEvent.Remove(value); }
    }

    public override void Cleanup()
    {
        // Each item is replayed as Removed, which takes its wrapper off the list and cleans it up;
        // this happens before the collection handler is detached.
        DataItem.MultiStepWideningItems.ForEach(itm =>
            OnCollectionChanged(null,
                new EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>(
                    MultiStepWideningItemsChangeType.Removed, itm)));
        DataItem.Changed -= OnMultiStepWideningChanged;
        DataItem.ItemsCollectionChanged -= OnCollectionChanged;
        if (MainLine?.MultiStepWideningViewModel is not null)
            MainLine.MultiStepWideningViewModel.ItemChanged -= OnMultiStepWideningMainLineChanged;
        _fillingKnittingActionIdentifierWithInheritanceViewModel = null;
        _knittingActionViewModelBase = null;
        _defaultFillingKnittingActionViewModel = null;
        _itemChangedUiWeakEvent.Clear();
        base.Cleanup();
    }

    internal override void OnDefaultValuesChanged(object sender,
        EventArgs<DefaultShapeLineValueProperties> e)
    {
        switch (e.Argument)
        {
            case DefaultShapeLineValueProperties.MultiStepWideningFillingUnionKeyOrId:
                // The cache is dropped for every change of this default, even when the own filling
                // hides it, so the next read resolves the new default.
                _defaultFillingKnittingActionViewModel = null;
                if (this.ShouldPropertyChangedByDefaultChanged<UnionKeKeyOrId>(
                        m => m.FillingUnionKeyOrId,
                        () => OnPropertyChanged(() => DefaultFillingUnionKeyOrId),
                        () => OnPropertyChanged(() => DefaultFillingKnittingActionViewModel)))
                {
                    if (_fillingKnittingActionIdentifierWithInheritanceViewModel is not null)
                    {
                        _fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId =
                            DefaultFillingUnionKeyOrId;
                    }

                    // Sub-lines listen to this event, so they learn that the filling they inherit
                    // from this line may have changed.
                    _itemChangedUiWeakEvent.FireEvent(this,
                        new EventArgs<MultiStepWideningRefProperties>(MultiStepWideningRefProperties
                            .FillingUnionKeyOrId));
                }

                break;
        }
    }

    private void OnCollectionChanged(object sender,
        EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef> e)
    {
        switch (e.FirstArgument)
        {
            case MultiStepWideningItemsChangeType.Added:
                IMultiStepWideningItemRef m = e.SecondArgument;
                // The Added case does no duplicate check, so a data item reported as added twice
                // gets two wrappers.
                Factory.AddSyncToUiThread(MultiStepWideningItems, new MultiStepWideningItemRefViewModel(m));
                break;
            case MultiStepWideningItemsChangeType.Removed:
                IMultiStepWideningItemRef oldItem = e.SecondArgument;
                // Wrappers are matched to data items by reference, and only the first match is
                // removed; an item without a wrapper is ignored.
                MultiStepWideningItemRefViewModel viewModelItemToDelete = MyItems.FirstOrDefault(itm => itm.DataItem == oldItem);
                
                if (viewModelItemToDelete is not null)
                {
                    Factory.RemoveSyncToUiThread(MultiStepWideningItems, viewModelItemToDelete);
                    // The wrapper is cleaned up after it leaves the list, which detaches it from
                    // its data item.
                    viewModelItemToDelete.Cleanup();
                }

                break;
            // A take-over of the calculation rebuilds the whole list: every view model is removed, then all current data
            // items are created again.
            case MultiStepWideningItemsChangeType.TakeOverCalculation:

                // Copied first because the Removed calls remove from the list being walked.
                IReadOnlyList<IMultiStepWideningItemRefViewModel> mwViewModels = MultiStepWideningItems.ToList();
                        
                foreach (var t in mwViewModels)
                {
                    EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef> args =
                        new EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>(
                            MultiStepWideningItemsChangeType.Removed, t.DataItem);
                    OnCollectionChanged(null, args);
                }

                foreach (IMultiStepWideningItemRef item in DataItem.MultiStepWideningItems)
                {
                    EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef> args =
                        new EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>(
                            MultiStepWideningItemsChangeType.Added, item);
                    OnCollectionChanged(null, args);
                }

                break;
        }
    }

    private void OnMultiStepWideningChanged(object sender, EventArgs<MultiStepWideningRefProperties> e)
    {
        switch (e.Argument)
        {
            case MultiStepWideningRefProperties.FillingUnionKeyOrId:
                // The identifier view model takes the default again too, since a default change
                // while the own key was set did not reach it.
                if (_fillingKnittingActionIdentifierWithInheritanceViewModel is not null)
                {
                    _fillingKnittingActionIdentifierWithInheritanceViewModel.UnionKeKeyOrId = FillingUnionKeyOrId;
                    _fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId =
                        DefaultFillingUnionKeyOrId;
                }

                // Both caches are cleared because the default filling can follow the own filling
                // through the main line.
                _knittingActionViewModelBase = null;
                _defaultFillingKnittingActionViewModel = null;

                OnPropertyChanged(() => FillingUnionKeyOrId);
                OnPropertyChanged(() => FillingKnittingActionViewModel);
                OnPropertyChanged(() => DefaultFillingUnionKeyOrId);
                OnPropertyChanged(() => DefaultFillingKnittingActionViewModel);
                break;
            case MultiStepWideningRefProperties.IsAutomatic:
                OnPropertyChanged(() => IsAutomatic);
                break;
        }

        // Every argument is forwarded, including those handled by no case above, after the
        // property notifications.
        _itemChangedUiWeakEvent.FireEvent(this, e);
    }

    private void OnMultiStepWideningMainLineChanged(object sender, EventArgs<MultiStepWideningRefProperties> e)
    {
        // The default cache is cleared on every main-line filling change; notifications and the
        // identifier update follow only when this line's own filling is null.
        if (e.Argument == MultiStepWideningRefProperties.FillingUnionKeyOrId)
            _defaultFillingKnittingActionViewModel = null;
        if (e.Argument == MultiStepWideningRefProperties.FillingUnionKeyOrId &&
            this.ShouldPropertyChangedByMainLineChanged(FillingUnionKeyOrId, 
                () => OnPropertyChanged(() => DefaultFillingUnionKeyOrId),
                () => OnPropertyChanged(() => DefaultFillingKnittingActionViewModel)))
        {
            if (_fillingKnittingActionIdentifierWithInheritanceViewModel is not null)
                _fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId =
                    DefaultFillingUnionKeyOrId;

            // Passes the main line's event on, so listeners of this line, such as its own
            // sub-lines, hear of it as well.
            _itemChangedUiWeakEvent.FireEvent(this, e);
        }
    }

    /// <summary>
    /// Raises the given notifications and returns true only when the default actually shows
    /// through: the own value is null and either there is no main line to inherit from or the main
    /// line's value is null too. For example, a sub-line with no own filling whose main line has a
    /// filling set returns false, since its effective default comes from the main line. A line that
    /// is not a sub-line, or has no main line, returns true whenever its own value is null.
    /// </summary>
    private bool ShouldPropertyChangedByDefaultChanged<TValueType>(
        Func<IMultiStepWideningRefViewModel, TValueType?> getValueFunction,
        Action propertyChanged, Action property2Changed = null) where TValueType : struct
    {
        if (getValueFunction(this) is null)
        {
            if (ParentViewModel.IsSubLine && MainLine is not null)
            {
                if (getValueFunction(MainLine.MultiStepWideningViewModel) is null)
                {
                    propertyChanged();
                    property2Changed?.Invoke();
                    return true;
                }
            }
            else
            {
                propertyChanged();
                property2Changed?.Invoke();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The three caches below are filled on first read and cleared or updated by the change
    /// handlers and by Cleanup.
    /// </summary>
    private IKnittingActionViewModelBase _defaultFillingKnittingActionViewModel;
    private IKnittingActionViewModelBase _knittingActionViewModelBase;
    private KnittingActionIdentifierWithInheritanceAndPatternElementViewModel _fillingKnittingActionIdentifierWithInheritanceViewModel;
    private readonly UiWeakEvent _itemChangedUiWeakEvent = new();
}
