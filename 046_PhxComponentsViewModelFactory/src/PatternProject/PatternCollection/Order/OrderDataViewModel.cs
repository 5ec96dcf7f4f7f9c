/*
 * Wraps one order's data for binding and keeps its child view models in step with it. The
 * constructor builds a single-pattern list, the table view models and the recolor view model. It
 * then subscribes to the order's change, single-pattern and recolor events. OnDataChanged turns
 * each data change into property notifications, then passes it on to this view model's own
 * subscribers and to the parent collection. Most property setters write through a transaction
 * helper; the UI update comes later, when the data raises Changed. Cleanup undoes the
 * subscriptions and cleans up every child it built.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Contracts;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YarnFeeding;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurGroupRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcTrackRef;
using Phx.Extensions;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

[DebuggerDisplay("{DebuggerDisplay}")]
public class OrderDataViewModel : RepositoryBindingBase, IOrderDataViewModel, IDocumentContentInformation
{
    #region Declarations

    /// <summary>
    /// Null whenever the order has no recolor state; only OnRecolorSlimChanged creates, replaces or
    /// drops it.
    /// </summary>
    private IRecolorSlimStateViewModel recolorSlimStateViewModel;
    /// <summary>
    /// Backs the public Changed event, so subscribers see this view model as sender rather than the
    /// data object; emptied in Cleanup.
    /// </summary>
    private readonly UiWeakEvent orderChangeWeakEvent = new("Order Change Event");

    /// <summary>
    /// These three flags are set only through the IDocumentContentInformation methods and their
    /// matching properties.
    /// </summary>
    private bool hasDocumentFocus;
    private bool hasDocumentSelection;
    private bool hasDocumentOpen;

    #endregion

    #region Constructor
    /// <summary>
    /// The order of steps matters: the recolor view model is built after the pattern collection and
    /// the yarn-feeding table exist, as it reads the one and is handed to the other. Patterns
    /// present at construction are replayed as Added events before the live event is attached, and
    /// each one is also registered with the parent collection.
    /// </summary>
    public OrderDataViewModel(PatternCollectionViewModel parentViewModel, IOrderData orderData)
    {
        ParentViewModel = parentViewModel;
        OrderData = orderData;
        OrderData.Changed += OnDataChanged;

        SinglePatternItems = new AsyncObservableCollection<ISinglePatternDataViewModel>();
        // The replay also forwards each pattern to
        // ParentViewModel.OnSinglePatternCollectionChanged, so the parent sees an Added event for
        // every existing pattern.
        foreach (var i in OrderData.SinglePatterns)
        {
            OnSinglePatternCollectionChanged(this,
                new EventArgs<SinglePatternsChangeType, ISinglePatternData>(SinglePatternsChangeType.Added, i));
        }

        // The read-only wrapper is a live view over SinglePatternItems, so later adds and removes
        // show through it.
        SinglePatternCollection = new ReadOnlyObservableCollection<ISinglePatternDataViewModel>(SinglePatternItems);
        OrderData.SinglePatternsCollectionChanged += OnSinglePatternCollectionChanged;

        TableYcViewModel = new TableYcViewModel(this, TableYc);
        TableFournisseurGroupViewModel = new TableFournisseurGroupViewModel(this, TableFournisseurGroup);
        TableYcTrackViewModel = new TableYcTrackViewModel(this, TableYcTrack);
        TablePlatingYarnCarrierViewModel = new TablePlatingYarnCarrierViewModel(this, TablePlatingYarnCarrier);
        TableMultiSystemYarnCarrierViewModel = new TableMultiSystemYarnCarrierViewModel(this, TableMultiSystemYarnCarrier);
        TableYarnFeedingViewModel = new TableYarnFeedingViewModel(this, TableYarnFeeding);

        // The handler ignores its argument and reads RecolorSlimState itself, so this call only
        // seeds the initial state.
        OnRecolorSlimChanged(OrderData, new EventArgs<IRecolorSlimStateData>(RecolorSlimState));
        OrderData.RecolorSlimChanged += OnRecolorSlimChanged;
    }

    public bool HasDocumentFocus
    {
        get => hasDocumentFocus;
        set
        {
            // The equality guard stops a notification when nothing changed; the other two flag
            // setters below follow the same pattern.
            if (HasDocumentFocus == value) return;
            hasDocumentFocus = value;
            OnAutoPropertyChanged(nameof(HasDocumentFocus));
        }
    }

    public bool HasDocumentSelection
    {
        get => hasDocumentSelection;
        set
        {
            if (HasDocumentSelection == value) return;
            hasDocumentSelection = value;
            OnAutoPropertyChanged(nameof(HasDocumentSelection));
        }
    }

    public bool HasDocumentOpen
    {
        get => hasDocumentOpen;
        set
        {
            if (HasDocumentOpen == value) return;
            hasDocumentOpen = value;
            OnAutoPropertyChanged(nameof(HasDocumentOpen));
        }
    }


    public void SetDocumentOpen(bool value) => HasDocumentOpen = value;

    public void SetDocumentFocus(bool value) => HasDocumentFocus = value;

    public void SetDocumentSelection(bool value) => HasDocumentSelection = value;

    /// <summary>
    /// Count() enumerates OrderData.SinglePatterns again on every evaluation.
    /// </summary>
    public string DebuggerDisplay => $"{nameof(OrderDataViewModel)} {nameof(Name)} : {Name} {nameof(SinglePatterns)}.Count : {SinglePatterns.Count()}";

    public override string ToString() => DebuggerDisplay;
    #endregion

    #region IOrderData : Public Properties

    public string Description
    {
        // The data holds a translation id, so the getter returns translated text, and the setter
        // compares that text against the new value.
        get => TranslationManager.GetTextByGID(OrderData.Description);
        set
        {
            if (Description != value)
            {
                // No notification is raised here; it arrives through OnDataChanged once OrderData
                // raises Changed.
                TransactionManagerHelper.UseTransaction(TransactionId.Change_OrderDescription, () => OrderData.Description = value);
            }
        }
    }

    public Guid Id
    {
        get => OrderData.Id;
        set
        {
            if (Id != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.Change_OrderId, () => OrderData.Id = value);
            }
        }
    }

    public bool IsRecolorSecureYarnInsertion
    {
        get => OrderData.IsRecolorSecureYarnInsertion;
        set
        {
            // The write goes straight to the data without a transaction.
            if (IsRecolorSecureYarnInsertion == value) return;
            OrderData.IsRecolorSecureYarnInsertion = value;
            // if (value && RecolorFancyMode == FancyStitchMode.Intarsia)
            // {
            //     RecolorFancyMode = FancyStitchMode.Off;
            // }
            // (other version: FancyStitchMode holds no Intarsia or Off mode to switch off)
        }
    }

    public Key16 Key => OrderData.Key;

    public string Name
    {
        get => TranslationManager.GetTextByGID(OrderData.Name);
        set
        {
            // A name that is unchanged or fails any NameValidation rule is dropped silently, with
            // no notification and no error.
            if (Name != value && NameValidation.Validate(value) == ErrorState.AllClear)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.Change_OrderName, () => OrderData.Name = value);
            }
        }
    }

    /// <summary>
    /// When the collection does not work with orders, the first single pattern's display name
    /// stands in, or null if the order has none.
    /// </summary>
    public string DisplayName => PatternCollectionViewModel.PatternCollection.IsWorkingWithOrders ? Name : SinglePatternCollection?.FirstOrDefault()?.DisplayName;

    /// <summary>
    /// A new validator is built on every read, so the denied-name list always reflects the parent's
    /// current orders.
    /// </summary>
    public Validator NameValidation
    {
        get
        {
            var validator = new Validator();
            validator.AddRule(new DenyEmptyValueRule());

            var bannedStringRule = new BannedStringRule { BannedChars = "*/%&()[]={}!(\"\\§$`´@<>|;:'?µ@~^°" };
            validator.AddRule(bannedStringRule);

            var denyValuesRule = new DenyValuesRule();
            // Remove drops only the first match of this order's name, so a duplicate stays denied:
            // with names A, B, A and own name A, the list becomes B, A.
            var deniedListItems = ParentViewModel.OrderCollection.Select(itm => itm.Name).ToList();
            deniedListItems.Remove(Name);
            denyValuesRule.DeniedValues = deniedListItems;
            validator.AddRule(denyValuesRule);

            return validator;
        }
    }

    public IOrderData OrderData { get; }
    public PatternCollectionViewModel ParentViewModel { get; }

    public ITableYcTrackViewModel TableYcTrackViewModel { get; }

    #endregion

    #region ITableOrderViewModel2 : Public Properties

    #region ITablePatternCollectionViewModel : Public Properties

    public IPatternCollectionViewModel PatternCollectionViewModel => ParentViewModel;

    #endregion

    #region IRecolorSlimStateDataCarrier : Public Properties

    /// <summary>
    /// Unlike the transactional setters, this writes straight to the data; the notification still
    /// comes through OnDataChanged.
    /// </summary>
    public FancyStitchMode RecolorFancyMode
    {
        get => OrderData.RecolorFancyMode;
        set
        {
            if (RecolorFancyMode != value)
            {
                OrderData.RecolorFancyMode = value;
            }
        }
    }

    public IRecolorSlimStateData RecolorSlimState => OrderData.RecolorSlimState;

    /// <summary>
    /// The setter notifies even when the same instance is assigned again.
    /// </summary>
    public IRecolorSlimStateViewModel RecolorSlimStateViewModel
    {
        get => recolorSlimStateViewModel;
        set
        {
            recolorSlimStateViewModel = value;
            OnAutoPropertyChanged(nameof(RecolorSlimStateViewModel));
        }
    }

    public ReadOnlyObservableCollection<ISinglePatternDataViewModel> SinglePatternCollection { get; }
    /// <summary>
    /// Kept internal so that a Moved change in another order can add a view model directly to this
    /// list.
    /// </summary>
    internal AsyncObservableCollection<ISinglePatternDataViewModel> SinglePatternItems { get; }

    public IEnumerable<ISinglePatternData> SinglePatterns => OrderData.SinglePatterns;

    #endregion

    public ushort SortIndex
    {
        get => OrderData.SortIndex;
        set
        {
            if (SortIndex != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.Change_OrderSortIndex, () => OrderData.SortIndex = value);
            }
        }
    }

    public ITableRefMultiSystemYarnCarrier TableMultiSystemYarnCarrier => OrderData.TableMultiSystemYarnCarrier;
    public ITableRefYarnFeeding TableYarnFeeding => OrderData.TableYarnFeeding;

    public ITableMultiSystemYarnCarrierViewModel TableMultiSystemYarnCarrierViewModel { get; }
    public ITableYarnFeedingViewModel TableYarnFeedingViewModel { get; }

    public ITableRefPlatingYarnCarrier TablePlatingYarnCarrier => OrderData.TablePlatingYarnCarrier;

    public ITablePlatingYarnCarrierViewModel TablePlatingYarnCarrierViewModel { get; }

    #region ITableYcProvider : Public Properties

    /// <summary>
    /// OrderData must also implement ITableYcAndTechnicPresenter, or this cast throws
    /// InvalidCastException.
    /// </summary>
    public ITableRefYc TableYc => ((ITableYcAndTechnicPresenter)OrderData).TableYc;

    #endregion

    public ITableRefFournisseurGroup TableFournisseurGroup => OrderData.TableFournisseurGroup;
    public ITableRefYcTrack TableYcTrack => OrderData.TableYcTrack;

    #endregion

    #region ITableOrderViewModel2 : Public Properties

    public ITableYcViewModel TableYcViewModel { get; }
    public ITableFournisseurGroupViewModel TableFournisseurGroupViewModel { get; }

    #endregion

    #region IOrderData : Public Events

    public event EventHandler<EventArgs<OrderDataProperties>> Changed
    {
        add => orderChangeWeakEvent.Add(value);
        remove => orderChangeWeakEvent.Remove(value);
    }

    #endregion

    #region RepositoryBindingBase : Public Methods

    /// <summary>
    /// Only items of the concrete SinglePatternDataViewModel type are reached, and each table cast
    /// assumes the concrete class the constructor created. After the children, Name and Translation
    /// are re-raised so bound translated text refreshes.
    /// </summary>
    public override void ChangeLanguage()
    {
        SinglePatternItems.OfType<SinglePatternDataViewModel>().ForEach(itm => itm.ChangeLanguage());
        ((TableYcViewModel)TableYcViewModel).ChangeLanguage();
        ((TableFournisseurGroupViewModel)TableFournisseurGroupViewModel).ChangeLanguage();
        ((TableYcTrackViewModel)TableYcTrackViewModel).ChangeLanguage();
        ((TablePlatingYarnCarrierViewModel)TablePlatingYarnCarrierViewModel).ChangeLanguage();
        ((TableMultiSystemYarnCarrierViewModel)TableMultiSystemYarnCarrierViewModel).ChangeLanguage();

        ((RecolorSlimStateViewModel)RecolorSlimStateViewModel)?.ChangeLanguage();

        OnPropertyChanged(() => Name);
        OnPropertyChanged(() => Translation);
    }

    /// <summary>
    /// Children are cleaned first, then this view model unhooks from OrderData and empties its own
    /// subscriber list. Without the three removals below, the data would keep calling into a
    /// discarded view model.
    /// </summary>
    public override void Cleanup()
    {
        SinglePatternItems.OfType<SinglePatternDataViewModel>().ForEach(itm => itm.Cleanup());
        ((TableYcViewModel)TableYcViewModel).Cleanup();
        ((TableFournisseurGroupViewModel)TableFournisseurGroupViewModel).Cleanup();
        ((TableYcTrackViewModel)TableYcTrackViewModel).Cleanup();
        ((TablePlatingYarnCarrierViewModel)TablePlatingYarnCarrierViewModel).Cleanup();
        ((TableMultiSystemYarnCarrierViewModel)TableMultiSystemYarnCarrierViewModel).Cleanup();
        ((RecolorSlimStateViewModel)RecolorSlimStateViewModel)?.Cleanup();

        OrderData.Changed -= OnDataChanged;
        OrderData.RecolorSlimChanged -= OnRecolorSlimChanged;
        OrderData.SinglePatternsCollectionChanged -= OnSinglePatternCollectionChanged;

        orderChangeWeakEvent.Clear();
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// A name change alters every other order's denied-name list, so validation is refreshed on all
    /// orders in the parent, including this one.
    /// </summary>
    internal void UpdateDisplayName()
    {
        SinglePatternItems.OfType<SinglePatternDataViewModel>().ForEach(itm => itm.UpdateDisplayName());
        ParentViewModel.OrderItems.OfType<OrderDataViewModel>().ForEach(itm => itm.UpdateNameValidation());
    }

    private void UpdateNameValidation()
    {
        OnPropertyChanged(() => NameValidation);
    }

    /// <summary>
    /// The switch maps each changed data property to the matching property notification. Whatever
    /// the value, including one with no case, the change is then passed on to this view model's
    /// subscribers and to the parent collection.
    /// </summary>
    private void OnDataChanged(object sender, EventArgs<OrderDataProperties> e)
    {
        switch (e.Argument)
        {
            case OrderDataProperties.Description:
                OnPropertyChanged(() => Description);
                break;

            case OrderDataProperties.SortIndex:
                OnPropertyChanged(() => SortIndex);

                // The loop covers every single pattern in the parent collection, not just this
                // order's patterns, so patterns that depend on order sort position can update.
                foreach (var sp in ParentViewModel.AllSinglePatternCollection.OfType<SinglePatternDataViewModel>())
                {
                    sp.OrderSortIndexChanged();
                }
                break;

            case OrderDataProperties.Name:
                OnPropertyChanged(() => Name);
                OnPropertyChanged(() => DisplayName);
                // Besides its own patterns' display names, this refreshes name validation across
                // all sibling orders.
                UpdateDisplayName();
                break;

            case OrderDataProperties.Key:
                OnPropertyChanged(() => Key);
                break;

            case OrderDataProperties.Id:
                OnPropertyChanged(() => Id);
                break;

            case OrderDataProperties.IsRecolorSecureYarnInsertion:
                OnPropertyChanged(() => IsRecolorSecureYarnInsertion);
                break;

            case OrderDataProperties.RecolorFancyMode:
                OnPropertyChanged(() => RecolorFancyMode);
                break;
        }

        orderChangeWeakEvent.FireEvent(this, new EventArgs<OrderDataProperties>(e.Argument));
        ParentViewModel.OnOrderPropertyChanged(this, new EventArgs<OrderDataProperties>(e.Argument));
    }

    /// <summary>
    /// There are three outcomes: if state and view model both exist, the view model is updated in
    /// place; if only the state exists, a view model is created and handed to the yarn-feeding
    /// table; if the state is null, the view model is cleaned up and dropped.
    /// </summary>
    private void OnRecolorSlimChanged(object sender, EventArgs<IRecolorSlimStateData> e)
    {
        if (RecolorSlimState != null)
        {
            if (RecolorSlimStateViewModel != null)
            {
                ((RecolorSlimStateViewModel)RecolorSlimStateViewModel).UpdateState(RecolorSlimState);
            }
            else
            {
                RecolorSlimStateViewModel = new RecolorSlimStateViewModel(this, RecolorSlimState);
                // Only a newly created view model is passed to the yarn-feeding table; an in-place
                // update keeps the instance the table already holds.
                TableYarnFeedingViewModel.RecolorSlimStateViewModel = RecolorSlimStateViewModel;
            }
        }
        else
        {
            if (RecolorSlimStateViewModel != null)
            {
                ((RecolorSlimStateViewModel)RecolorSlimStateViewModel).Cleanup();
                RecolorSlimStateViewModel = null;
            }
        }

        // This is raised in every case, because IsYcViewOpen depends only on whether the recolor
        // view model exists.
        OnPropertyChanged(() => IsYcViewOpen);
    }

    /// <summary>
    /// True exactly when a recolor view model exists, which follows whether the data currently
    /// holds recolor state.
    /// </summary>
    public bool IsYcViewOpen
    {
        get { return RecolorSlimStateViewModel != null; }
    }

    /// <summary>
    /// Whatever the change type, the parent collection is notified at the end, even when an Added
    /// pattern was already present and so skipped.
    /// </summary>
    private void OnSinglePatternCollectionChanged(object sender, EventArgs<SinglePatternsChangeType, ISinglePatternData> e)
    {
        switch (e.FirstArgument)
        {
            case SinglePatternsChangeType.Added:
                // Matching is by data reference, so a repeat Added for the same pattern, for
                // example during the constructor replay, creates no second view model.
                if (SinglePatternItems.All(itm => itm.SinglePattern != e.SecondArgument))
                {
                    var newViewModel = new SinglePatternDataViewModel(this, e.SecondArgument);
                    // A pattern with no position is placed last: with three items present, it gets
                    // index 4.
                    if (newViewModel.SortIndexInOrder == 0)
                    {
                        newViewModel.SinglePattern.SortIndexInOrder = (ushort)(SinglePatternItems.Count + 1);
                    }
                    SinglePatternItems.AddSyncToUiThread(newViewModel);
                    ParentViewModel.AddSinglePattern(newViewModel);
                }
                break;

            case SinglePatternsChangeType.Removed:
                // When no view model matches, viewModel stays null, but the status view model and
                // the parent are still told, and the parent receives null.
                var viewModel = (SinglePatternDataViewModel)SinglePatternItems.FirstOrDefault(itm => itm.SinglePattern == e.SecondArgument);
                if (viewModel != null)
                {
                    viewModel.Cleanup();
                    SinglePatternItems.RemoveSyncToUiThread(viewModel);
                }

                ((StatusViewModel)ParentViewModel.ParentViewModel.StatusViewModel).HandleRemoveSinglePattern(e.SecondArgument);
                ParentViewModel.RemovedSinglePattern(viewModel);
                break;

            case SinglePatternsChangeType.Moved:
                // The view model is found through the parent collection rather than this order's
                // list, because the pattern data is already the key the parent indexes by.
                var singlePatternViewModel = ParentViewModel.GetSinglePatternViewModel(e.SecondArgument) as SinglePatternDataViewModel;
                if (singlePatternViewModel != null)
                {
                    SinglePatternItems.RemoveSyncToUiThread(singlePatternViewModel);
                    // It is removed from this order's list first; after UpdateParentOrder, its
                    // ParentViewModel decides which order's list it joins.
                    singlePatternViewModel.UpdateParentOrder();
                    singlePatternViewModel.ParentViewModel.SinglePatternItems.AddSyncToUiThread(singlePatternViewModel);
                }
                break;
        }
        ParentViewModel.OnSinglePatternCollectionChanged(e.FirstArgument, e.SecondArgument);
    }
    #endregion
}
