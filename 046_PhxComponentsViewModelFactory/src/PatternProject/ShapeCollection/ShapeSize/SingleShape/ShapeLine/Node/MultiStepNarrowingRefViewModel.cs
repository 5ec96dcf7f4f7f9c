/*
 * Wraps a multi-step narrowing data item for one shape line as a bindable view model, so the UI
 * can read and edit it. Every getter reads straight from DataItem. Every setter writes back inside
 * a transaction, and only when the value actually differs. Changes come back through DataItem's
 * events: OnMultiStepNarrowingChanged turns them into property notifications, and
 * OnCollectionChanged mirrors the item list into child view models. Defaults for filling key and
 * narrowing look come from the main line when this is a sub line and the main line has its own
 * value, else from the global default values. Changes that alter the effective value are re-raised
 * through ItemChanged, which sub lines of this line listen to.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node;
/// <summary>
/// DataItem holds all stored values; the fields below are only lazily built view models and the
/// event list, and each of them can be rebuilt from DataItem at any time.
/// </summary>
public class MultiStepNarrowingRefViewModel : BaseNodeViewModel, IMultiStepNarrowingRefViewModel, IFillingKnittingElement
{
    /// <summary>
    /// Lazily built from DefaultFillingUnionKeyOrId; set back to default whenever that key may have
    /// changed (global default, main line, own filling key, Cleanup), so the next read builds it
    /// again.
    /// </summary>
    private IKnittingActionViewModelBase defaultFillingKnittingActionViewModel;
    /// <summary>
    /// Lazily built for the own filling key only; cleared when DataItem reports a
    /// FillingUnionKeyOrId change, since the cached view model would otherwise still show the old
    /// key.
    /// </summary>
    private IKnittingActionViewModelBase knittingActionViewModelBase;
    /// <summary>
    /// Built once on first access; after that it is not rebuilt, but its UnionKeKeyOrId and
    /// DefaultUnionKeKeyOrId are pushed in by the change handlers.
    /// </summary>
    private KnittingActionIdentifierWithInheritanceAndPatternElementViewModel fillingKnittingActionIdentifierWithInheritanceViewModel;
    /// <summary>
    /// Holds the ItemChanged subscribers; FireEvent is used after own, default and main line
    /// changes, and Clear in Cleanup.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

    /// <summary>
    /// Order matters: DataItem must be set and the item collection created before the existing data
    /// items are replayed as Added events, because OnCollectionChanged adds into
    /// MultiStepNarrowingItems; the replay uses the same path as later additions, so initial and
    /// added items get identical view models.
    /// </summary>
    public MultiStepNarrowingRefViewModel(TableItemShapeLineViewModel parentViewModel, IDefaultShapeLineValuesViewModel defaultShapeLineValuesViewModel, IMultiStepNarrowingRef dataItem) : base(parentViewModel, defaultShapeLineValuesViewModel)
    {
        DataItem = dataItem;
        DataItem.Changed += OnMultiStepNarrowingChanged;
        DataItem.ItemsCollectionChanged += OnCollectionChanged;
        MultiStepNarrowingItems = [];
        // Consumers get a read-only view over the same list, so they see every add and remove but
        // can change the list only through the Add/Delete methods on the data item.
        MultiStepNarrowingItemCollection = new ReadOnlyObservableCollection<IMultiStepNarrowingItemRefViewModel>(MultiStepNarrowingItems);
        //Init collections
        DataItem.MultiStepNarrowingItems.ForEach(itm => OnCollectionChanged(null, new(MultiStepNarrowingItemsChangeType.Added, itm)));

        // Only a sub line with a main line listens there: a change of the main line's filling key
        // or narrowing look can change this line's defaults.
        if (MainLine != null)
            MainLine.MultiStepNarrowingViewModel.ItemChanged += OnMultiStepNarrowingMainLineChanged;
    }

    #region Interface IMultiStepNarrowingRefViewModel
    public IMultiStepNarrowingRef DataItem { get; }

    #region Filling motive
    /// <inheritdoc/>
    public IKnittingActionViewModelBase DefaultFillingKnittingActionViewModel => defaultFillingKnittingActionViewModel ??= RepositoryCollectionViewModel.GetKnittingActionItemViewModel(DefaultFillingUnionKeyOrId);
    #endregion

    #region Shape
    /// <inheritdoc/>
    public ShapeNarrowingLook DefaultShapeNarrowingLook => MainLine?.MultiStepNarrowingViewModel.ShapeNarrowingLook != null ? MainLine.MultiStepNarrowingViewModel.ShapeNarrowingLook.Value : DefaultShapeLineValuesViewModel.MultiStepNarrowingShapeNarrowingLook;

    /// <inheritdoc/>
    public ShapeOverlapWidthNarrowing DefaultShapeOverlapWidthNarrowing => DefaultShapeLineValuesViewModel.MultiStepNarrowingShapeOverlapWidthNarrowing;
    #endregion

    #region Step narrowing
    #region Filling motive
    /// <inheritdoc/>
    public IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel FillingKnittingActionIdentifierWithInheritanceViewModel => fillingKnittingActionIdentifierWithInheritanceViewModel ??= new KnittingActionIdentifierWithInheritanceAndPatternElementViewModel(RepositoryCollectionViewModel, FillingUnionKeyOrId, DefaultFillingUnionKeyOrId, default, Key16.Empty);

    /// <inheritdoc/>
    /// Der DefaultFillingUnionKeyOrId wird hier enweder übergeordneten Zeilen oder dem globalen Default entnommen.
    public UnionKeKeyOrId DefaultFillingUnionKeyOrId => ParentViewModel.IsSubLine && MainLine?.MultiStepNarrowingViewModel.FillingUnionKeyOrId != null ? MainLine.MultiStepNarrowingViewModel.FillingUnionKeyOrId.Value : DefaultShapeLineValuesViewModel.MultiStepNarrowingFillingUnionKeyOrId;

    /// <summary>
    /// Returns the knitting action of the step narrowing.
    /// </summary>
    public IKnittingActionViewModelBase FillingKnittingActionViewModel
    {
        // Gives no fallback to the default: with no own key the result is null and callers must
        // use DefaultFillingKnittingActionViewModel instead.
        get
        {
            if (FillingUnionKeyOrId.HasValue)
            {
                // The cached view model is kept until DataItem reports a FillingUnionKeyOrId
                // change, which clears knittingActionViewModelBase.
                return knittingActionViewModelBase ??= RepositoryCollectionViewModel.GetKnittingActionItemViewModel(FillingUnionKeyOrId.Value);
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Bitmap fill in pattern elements of the product (individual row).
    /// For setting the knitting action:
    /// The knitting action and sometimes the color scheme are re-read and set from the pattern elements.
    /// </summary>
    public UnionKeKeyOrId? FillingUnionKeyOrId
    {
        // The setter below does not raise PropertyChanged itself; the notification arrives once
        // DataItem raises Changed and OnMultiStepNarrowingChanged handles it.
        get => DataItem.FillingUnionKeyOrId;
        set
        {
            // Comparing first avoids opening a transaction when the same value is written again,
            // as bindings often do.
            if (FillingUnionKeyOrId != value)
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeStepNarrowingPleatDistanceBlock_FillingUnionKeyOrId, () => DataItem.FillingUnionKeyOrId = value);
        }
    }

    /// <inheritdoc/>
    // dbo.ShapeItems ist ein Mix zwischen Shape und ShapeLine
    public UnionKeyOrId? FillingPatternElementKeyOrId
    {
        // The value is stored on the parent line's FadeOutViewModel, so this property and that
        // view model always show the same key and notify from there.
        get => ParentViewModel.FadeOutViewModel.FillingPatternElementKeyOrId;
        set
        {
            if (FillingPatternElementKeyOrId != value)
                TransactionManagerHelper.UseTransaction(TransactionId.ShapeLineFadeOut_PatternElementKeyOrId, () => ParentViewModel.FadeOutViewModel.FillingPatternElementKeyOrId = value);
        }
    }

    /// <inheritdoc/>
    /// Der DefaultFillingPatternElementKeyOrId wird hier entweder übergeordneten Zeilen oder dem globalen Default entnommen.
    public UnionKeyOrId DefaultPatternElementKeyOrId => ParentViewModel.IsSubLine && MainLine?.FadeOutViewModel.FillingPatternElementKeyOrId != null ? MainLine.FadeOutViewModel.FillingPatternElementKeyOrId.Value : DefaultShapeLineValuesViewModel.FadeOutFillingPatternElementKeyOrId;

    /// <inheritdoc/> 
    public ReadOnlyObservableCollection<IMultiStepNarrowingItemRefViewModel> MultiStepNarrowingItemCollection { get; set; }
    #endregion

    #region Pleat
    /// <inheritdoc/>
    public ushort PleatWidth
    {
        // The settings below all follow the same pattern: read from DataItem, and write through a
        // transaction only on a real change.
        get => DataItem.PleatWidth;
        set
        {
            if (PleatWidth != value)
                TransactionManagerHelper.UseTransaction(TransactionId.MultiStepNarrowing_PleatWidth, () => DataItem.PleatWidth = value);
        }
    }

    /// <inheritdoc/>
    public ushort PleatCount
    {
        get => DataItem.PleatCount;
        set
        {
            if (PleatCount != value)
                TransactionManagerHelper.UseTransaction(TransactionId.MultiStepNarrowing_PleatWidth, () => DataItem.PleatCount = value);
        }
    }

    /// <inheritdoc/>
    public ushort DartCount
    {
        get => DataItem.DartCount;
        set
        {
            if (DartCount != value)
                TransactionManagerHelper.UseTransaction(TransactionId.MultiStepNarrowing_DartWidth, () => DataItem.DartCount = value);
        }
    }
    #endregion

    #region Shape
    /// <inheritdoc/>
    public ShapeNarrowingLook? ShapeNarrowingLook
    {
        get => DataItem.ShapeNarrowingLook;
        set
        {
            if (ShapeNarrowingLook != value)
                TransactionManagerHelper.UseTransaction(TransactionId.MultiStepNarrowing_ShapeNarrowingLook, () => DataItem.ShapeNarrowingLook = value);
        }
    }

    /// <inheritdoc/>
    public ShapeOverlapWidthNarrowing? ShapeOverlapWidthNarrowing
    {
        get => DataItem.ShapeOverlapWidthNarrowing;
        set
        {
            if (ShapeOverlapWidthNarrowing != value)
                TransactionManagerHelper.UseTransaction(TransactionId.MultiStepNarrowing_ShapeOverlapWidthNarrowing, () => DataItem.ShapeOverlapWidthNarrowing = value);
        }
    }
    #endregion

    #region Star narrowing
    /// <inheritdoc/>
    public ushort JagDistanceToCenter
    {
        get => DataItem.JagDistanceToCenter;
        set
        {
            if (JagDistanceToCenter != value)
                TransactionManagerHelper.UseTransaction(TransactionId.MultiStepNarrowing_JagDistanceToCenter, () => DataItem.JagDistanceToCenter = value);
        }
    }

    /// <inheritdoc/>
    public ushort JagNeedlesWithoutSlope
    {
        get => DataItem.JagNeedlesWithoutSlope;
        set
        {
            if (JagNeedlesWithoutSlope != value)
                TransactionManagerHelper.UseTransaction(TransactionId.MultiStepNarrowing_JagNeedlesWithoutSlope, () => DataItem.JagNeedlesWithoutSlope = value);
        }
    }

    /// <inheritdoc/>
    public ShapeMultiStepJagType JagType
    {
        get => DataItem.JagType;
        set
        {
            if (JagType != value)
                TransactionManagerHelper.UseTransaction(TransactionId.MultiStepNarrowing_JagType, () => DataItem.JagType = value);
        }
    }
    #endregion

    #region Symmetrry
    /// <inheritdoc/>
    public StepAutoMoveMode StepAutoMoveMode
    {
        get => DataItem.StepAutoMoveMode;
        set
        {
            if (StepAutoMoveMode != value)
                TransactionManagerHelper.UseTransaction(TransactionId.MultiStepNarrowing_StepAutoMoveMode, () => DataItem.StepAutoMoveMode = value);
        }
    }

    /// <inheritdoc/>
    public bool IsAutomatic
    {
        get => DataItem.IsAutomatic;
        set
        {
            if (IsAutomatic != value)
                TransactionManagerHelper.UseTransaction(TransactionId.MultiStepNarrowing_IsAutomatic, () => DataItem.IsAutomatic = value);
        }
    }
    #endregion

    #region Hit side end
    /// <inheritdoc/>
    public bool IsHitTargetPointExactly
    {
        get => DataItem.IsHitTargetPointExactly;
        set
        {
            if (IsHitTargetPointExactly != value)
                TransactionManagerHelper.UseTransaction(TransactionId.MultiStepNarrowing_IsHitTargetPointExactly, () => DataItem.IsHitTargetPointExactly = value);
        }
    }
    #endregion

    #region Jag narrowings at the outside
    /// <inheritdoc/>
    public bool IsJagNarrowingsAtTheOutside
    {
        get => DataItem.IsJagNarrowingsAtTheOutside;
        set
        {
            if (IsJagNarrowingsAtTheOutside != value)
                TransactionManagerHelper.UseTransaction(TransactionId.MultiStepNarrowing_IsJagNarrowingsAtTheOutside, () => DataItem.IsJagNarrowingsAtTheOutside = value);
        }
    }
    #endregion
    #endregion

    #region Internal
    /// <summary>
    /// Mutable list behind MultiStepNarrowingItemCollection; only OnCollectionChanged changes it,
    /// through the SyncToUiThread methods.
    /// </summary>
    internal AsyncObservableCollection<IMultiStepNarrowingItemRefViewModel> MultiStepNarrowingItems { get; set; }
    /// <summary>
    /// Only the concrete item view models expose DataItem for the lookup in the Removed case, hence
    /// the type filter.
    /// </summary>
    internal IEnumerable<MultiStepNarrowingItemRefViewModel> MyItems => MultiStepNarrowingItems.OfType<MultiStepNarrowingItemRefViewModel>();
    #endregion
    #endregion

    #region Public
    /// <inheritdoc/> 
    public event EventHandler<EventArgs<MultiStepNarrowingRefProperties>> ItemChanged
    {
        // Handlers are kept in itemChangedUiWeakEvent; Cleanup removes all of them at once.
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <inheritdoc/> 
    public IMultiStepNarrowingItemRef CreateMultiStepNarrowingItem()
    {
        // Creation is delegated to DataItem; the item view model list only grows when DataItem
        // later raises ItemsCollectionChanged with Added.
        return DataItem.CreateMultiStepNarrowingItem();
    }

    /// <inheritdoc/> 
    public void AddMultiStepNarrowingItem(IMultiStepNarrowingItemRef item)
    {
        // The view model for the new item is not created here but in OnCollectionChanged, once the
        // data item reports the addition.
        DataItem.AddMultiStepNarrowingItem(item, true);
    }

    /// <inheritdoc/> 
    public void DeleteMultiStepNarrowingItem(IMultiStepNarrowingItemRef item)
    {
        DataItem.DeleteMultiStepNarrowingItem(item, true);
    }

    /// <inheritdoc/> 
    public void DeleteMultiStepNarrowingItem(IMultiStepNarrowingItemRefViewModel item)
    {
        // Only the concrete view model carries the data item to delete; for any other
        // implementation nothing is deleted.
        if (item is MultiStepNarrowingItemRefViewModel stepViewModel)
            DataItem.DeleteMultiStepNarrowingItem(stepViewModel.DataItem, true);
    }
    #endregion

    #region Override
    /// <inheritdoc/>
    public override void Cleanup()
    {
        //Unsubscribe DataItemChanged
        DataItem.MultiStepNarrowingItems.ForEach(itm => OnCollectionChanged(null, new(MultiStepNarrowingItemsChangeType.Removed, itm)));

        // Cleanup first replays every current data item as Removed, so each child view model is
        // taken out and cleaned up, then detaches from DataItem, the main line, the caches and the
        // listeners, and calls the base class last.
        DataItem.Changed -= OnMultiStepNarrowingChanged;
        DataItem.ItemsCollectionChanged -= OnCollectionChanged;

        // Checked for null here because the main line or its narrowing view model may not be set.
        if (MainLine?.MultiStepNarrowingViewModel != null)
            MainLine.MultiStepNarrowingViewModel.ItemChanged -= OnMultiStepNarrowingMainLineChanged;

        //Cleanup
        fillingKnittingActionIdentifierWithInheritanceViewModel = default;
        knittingActionViewModelBase = default;
        defaultFillingKnittingActionViewModel = default;
        // Drops all ItemChanged subscribers, so none of them is called after Cleanup.
        itemChangedUiWeakEvent.Clear();

        base.Cleanup();
    }
    #endregion

    #region Internal
    /// <summary>
    /// Handles changes of the global defaults; only the three multi-step narrowing defaults are
    /// handled, any other argument is ignored.
    /// </summary>
    internal override void OnDefaultValuesChanged(object sender, EventArgs<DefaultShapeLineValueProperties> e)
    {
        switch (e.Argument)
        {
            case DefaultShapeLineValueProperties.MultiStepNarrowingFillingUnionKeyOrId:
                // The cache is dropped even when no notification follows, since the next read must
                // use the new default.
                defaultFillingKnittingActionViewModel = default;
                // Notifications go out only when this line really falls back to the global
                // default; see ShouldPropertyChangedByDefaultChanged.
                if (ShouldPropertyChangedByDefaultChanged(m => m.FillingUnionKeyOrId, () => OnPropertyChanged(() => DefaultFillingUnionKeyOrId), () => OnPropertyChanged(() => DefaultFillingKnittingActionViewModel)))
                {
                    // If the identifier view model was not built yet, it reads the current default
                    // on first access, so no update is needed.
                    if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                        fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId = DefaultFillingUnionKeyOrId;
                    // Re-raised as this line's own FillingUnionKeyOrId change so that sub lines
                    // listening on ItemChanged re-check their defaults too.
                    itemChangedUiWeakEvent.FireEvent(this, new EventArgs<MultiStepNarrowingRefProperties>(MultiStepNarrowingRefProperties.FillingUnionKeyOrId));
                }
                break;
            case DefaultShapeLineValueProperties.MultiStepNarrowingShapeNarrowingLook:
                // Here both the own value and the default are announced, since bindings may show
                // either of them.
                if (ShouldPropertyChangedByDefaultChanged(m => m.ShapeNarrowingLook, () => OnPropertyChanged(() => ShapeNarrowingLook), () => OnPropertyChanged(() => DefaultShapeNarrowingLook)))
                    itemChangedUiWeakEvent.FireEvent(this, new EventArgs<MultiStepNarrowingRefProperties>(MultiStepNarrowingRefProperties.ShapeNarrowingLook));
                break;
            case DefaultShapeLineValueProperties.MultiStepNarrowingShapeOverlapWidthNarrowing:
                if (ShouldPropertyChangedByDefaultChanged(m => m.ShapeOverlapWidthNarrowing, () => OnPropertyChanged(() => ShapeOverlapWidthNarrowing), () => OnPropertyChanged(() => DefaultShapeOverlapWidthNarrowing)))
                    itemChangedUiWeakEvent.FireEvent(this, new EventArgs<MultiStepNarrowingRefProperties>(MultiStepNarrowingRefProperties.ShapeOverlapWidthNarrowing));
                break;
        }
    }

    /// <summary>
    /// Keeps MultiStepNarrowingItems in step with DataItem's item list; it is also called directly
    /// by the constructor, by Cleanup and by itself with a null sender.
    /// </summary>
    private void OnCollectionChanged(object sender, EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef> e)
    {
        switch (e.FirstArgument)
        {
            case MultiStepNarrowingItemsChangeType.Added:
                {
                    IMultiStepNarrowingItemRef dataItem = e.SecondArgument;
                    // Every Added event creates a new child view model; the item is added through
                    // the UI thread helper because the event may be raised on another thread.
                    MultiStepNarrowingItems.AddSyncToUiThread(new MultiStepNarrowingItemRefViewModel(dataItem));
                }
                break;
            case MultiStepNarrowingItemsChangeType.Removed:
                {
                    IMultiStepNarrowingItemRef oldItem = e.SecondArgument;
                    // Child view models are found by reference to their data item; a Removed event
                    // for an item without a view model does nothing.
                    MultiStepNarrowingItemRefViewModel oldViewModel = MyItems.FirstOrDefault(itm => itm.DataItem == oldItem);
                    if (oldViewModel != null)
                    {
                        // The view model leaves the list before its Cleanup runs, so the UI no
                        // longer shows it while it is being cleaned up.
                        MultiStepNarrowingItems.RemoveSyncToUiThread(oldViewModel);
                        oldViewModel.Cleanup();
                    }
                }
                break;
            // A take-over of the calculation rebuilds the view models from scratch: all current ones are removed and
            // cleaned up, then one is created for each item now in DataItem, in the data order.
            case MultiStepNarrowingItemsChangeType.TakeOverCalculation:
                foreach (IMultiStepNarrowingItemRefViewModel itm in MultiStepNarrowingItems.ToList())    //ToList is needed because MultiStepNarrowingItems is changing
                {
                    EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef> args = new(MultiStepNarrowingItemsChangeType.Removed, itm.DataItem);
                    OnCollectionChanged(null, args);
                }
                // After the removal loop the list is empty, so the new view models follow the
                // order of DataItem.MultiStepNarrowingItems exactly.
                foreach (IMultiStepNarrowingItemRef itm in DataItem.MultiStepNarrowingItems)
                {
                    EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef> args = new(MultiStepNarrowingItemsChangeType.Added, itm);
                    OnCollectionChanged(null, args);
                }
                break;
        }
    }

    /// <summary>
    /// Turns a DataItem change into PropertyChanged notifications for the affected properties;
    /// unknown arguments only skip the notifications, because the event is passed on at the end in
    /// every case.
    /// </summary>
    private void OnMultiStepNarrowingChanged(object sender, EventArgs<MultiStepNarrowingRefProperties> e)
    {
        switch (e.Argument)
        {
            case MultiStepNarrowingRefProperties.FillingUnionKeyOrId:
                // The identifier view model takes the default again too, since a default change
                // while the own key was set did not reach it.
                if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                {
                    fillingKnittingActionIdentifierWithInheritanceViewModel.UnionKeKeyOrId = FillingUnionKeyOrId;
                    fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId = DefaultFillingUnionKeyOrId;
                }
                // Both caches are cleared before the notifications, so bindings that read again
                // get view models for the current keys.
                knittingActionViewModelBase = default;
                defaultFillingKnittingActionViewModel = default;
                OnPropertyChanged(() => FillingUnionKeyOrId);
                OnPropertyChanged(() => FillingKnittingActionViewModel);
                OnPropertyChanged(() => DefaultFillingUnionKeyOrId);
                OnPropertyChanged(() => DefaultFillingKnittingActionViewModel);
                break;
            case MultiStepNarrowingRefProperties.JagType:
                OnPropertyChanged(() => JagType);
                break;
            case MultiStepNarrowingRefProperties.JagDistanceToCenter:
                OnPropertyChanged(() => JagDistanceToCenter);
                break;
            case MultiStepNarrowingRefProperties.PleatWidth:
                OnPropertyChanged(() => PleatWidth);
                break;
            case MultiStepNarrowingRefProperties.PleatCount:
                OnPropertyChanged(() => PleatCount);
                break;
            case MultiStepNarrowingRefProperties.DartCount:
                OnPropertyChanged(() => DartCount);
                break;
            case MultiStepNarrowingRefProperties.ShapeNarrowingLook:
                OnPropertyChanged(() => ShapeNarrowingLook);
                // The default is announced with the own value so that a view showing the value in
                // effect updates in both cases.
                OnPropertyChanged(() => DefaultShapeNarrowingLook);
                break;
            case MultiStepNarrowingRefProperties.ShapeOverlapWidthNarrowing:
                OnPropertyChanged(() => ShapeOverlapWidthNarrowing);
                OnPropertyChanged(() => DefaultShapeOverlapWidthNarrowing);
                break;
            case MultiStepNarrowingRefProperties.StepAutoMoveMode:
                OnPropertyChanged(() => StepAutoMoveMode);
                break;
            case MultiStepNarrowingRefProperties.JagNeedlesWithoutSlope:
                OnPropertyChanged(() => JagNeedlesWithoutSlope);
                break;
            case MultiStepNarrowingRefProperties.IsHitTargetPointExactly:
                OnPropertyChanged(() => IsHitTargetPointExactly);
                break;
            case MultiStepNarrowingRefProperties.IsJagNarrowingsAtTheOutside:
                OnPropertyChanged(() => IsJagNarrowingsAtTheOutside);
                break;
            case MultiStepNarrowingRefProperties.IsAutomatic:
                OnPropertyChanged(() => IsAutomatic);
                break;
        }

        // Passes on every DataItem change after the local notifications, including changes without
        // a case above, so sub lines receive it.
        itemChangedUiWeakEvent.FireEvent(this, e);
    }

    /// <summary>
    /// Handles changes raised by the main line's view model; only the filling key and the narrowing
    /// look matter here, since only those defaults read from the main line.
    /// </summary>
    private void OnMultiStepNarrowingMainLineChanged(object sender, EventArgs<MultiStepNarrowingRefProperties> e)
    {
        switch (e.Argument)
        {
            case MultiStepNarrowingRefProperties.FillingUnionKeyOrId:
                // The cache is dropped before the check, so a later read uses the main line's new
                // key even if no notification is sent.
                defaultFillingKnittingActionViewModel = default;
                // The decision is left to ShouldPropertyChangedByMainLineChanged, which gets this
                // line's own key along with the two notifications.
                if (ShouldPropertyChangedByMainLineChanged(FillingUnionKeyOrId, () => OnPropertyChanged(() => DefaultFillingUnionKeyOrId), () => OnPropertyChanged(() => DefaultFillingKnittingActionViewModel)))
                {
                    if (fillingKnittingActionIdentifierWithInheritanceViewModel != null)
                        fillingKnittingActionIdentifierWithInheritanceViewModel.DefaultUnionKeKeyOrId = DefaultFillingUnionKeyOrId;
                    // The main line's event arguments are passed on unchanged, so the change moves
                    // on to lines that listen to this one.
                    itemChangedUiWeakEvent.FireEvent(this, e);
                }
                break;
            case MultiStepNarrowingRefProperties.ShapeNarrowingLook:
                if (ShouldPropertyChangedByMainLineChanged(ShapeNarrowingLook, () => OnPropertyChanged(() => DefaultShapeNarrowingLook)))
                    itemChangedUiWeakEvent.FireEvent(this, e);
                break;
        }
    }

    /// <summary>
    /// Returns true and raises the given notifications only when a new global default changes the
    /// value in effect here. Example: a sub line with own ShapeNarrowingLook null whose main line
    /// has a value keeps the main line's value, so the result is false; with both null, or on a
    /// line that is not a sub line, the result is true.
    /// </summary>
    private bool ShouldPropertyChangedByDefaultChanged<TValueType>(Func<IMultiStepNarrowingRefViewModel, TValueType?> getValueFunction, Action propertyChanged, Action property2Changed = null) where TValueType : struct
    {
        // A line with its own value keeps it, so a changed default has no effect on it.
        if (getValueFunction(this) == null)
        {
            if (ParentViewModel.IsSubLine && MainLine != null)
            {
                // The main line's own value takes priority over the global default, so only a main
                // line without one passes the change on.
                if (getValueFunction(MainLine.MultiStepNarrowingViewModel) == null)
                {
                    propertyChanged();
                    property2Changed?.Invoke();
                    return true;
                }
            }
            else
            {
                // No main line to inherit from: this line uses the global default directly.
                propertyChanged();
                property2Changed?.Invoke();
                return true;
            }
        }
        // Reached when this line or its main line has its own value; nothing is announced.
        return false;
    }
    #endregion
}
