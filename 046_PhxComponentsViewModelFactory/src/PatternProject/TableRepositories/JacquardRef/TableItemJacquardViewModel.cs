/*
 * Wraps one jacquard table data item so the UI can bind to it and edit it. Each setter checks the
 * new value against the data item and, only if it differs, writes it inside a transaction tagged
 * with its own TransactionId. The setters raise no notifications themselves; the data item's
 * TableItemChanged event comes back through OnTableItemChanged. That handler raises the matching
 * property notifications, refreshes cached child view models, and passes the change on through
 * ItemChanged and the parent table. Color sequence items are mirrored into ColorSequenceViewModels
 * at construction and then kept in step from ItemsCollectionChanged. Cleanup detaches both
 * handlers and drops every lazy cache.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;

using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media;
using UI.BasicControls.BaseClasses;
using Base.Table.TableItem;
using Components.Data;
using Components.Data.PatternData;
using Components.Data.PatternData.State;
using Components.Data.PatternData.KnittingElements;
using Components.Data.PatternData.Tables;
using Components.Infrastructure;
using Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Extensions;

/// <summary>
/// DebuggerDisplay shows the key in the debugger, and ToString returns the same text.
/// </summary>
[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemJacquardViewModel : TableItemRefBaseViewModel<TableJacquardViewModel, ITableItemRefJacquard>,
                                          ITableItemJacquardViewModel
{
    #region Fields

    /// <summary>
    /// Created on first read of JacquardKnittingActionIdentifierViewModel. While it stays null,
    /// OnTableItemChanged skips pushing new element values into it; the getter reads the current
    /// value when it finally builds it.
    /// </summary>
    private KnittingActionIdentifierViewModel jacquardKnittingActionViewModel;
    /// <summary>
    /// Built lazily like the other two fields below, each with a default from the pattern
    /// configuration. The UpdateDefault… methods refresh that default and do nothing while the
    /// field is null.
    /// </summary>
    private KnittingActionIdentifierWithInheritanceViewModel blockJacquardStartKnittingActionViewModel;
    private KnittingActionIdentifierWithInheritanceViewModel blockJacquardEndKnittingActionViewModel;
    private KnittingActionIdentifierWithInheritanceViewModel intarsiaJacquardStartKnittingActionViewModel;

    /// <summary>
    /// Holds the ItemChanged subscribers. It fires after every TableItemChanged event and is
    /// cleared in Cleanup.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

    /// <summary>
    /// Color table lookups cached by key. They are set back to null when the matching key changes,
    /// so the next read resolves them again.
    /// </summary>
    private ITableItemColorViewModel colorNetPickupBlockViewModel;
    private ITableItemColorViewModel colorNetEndBlockViewModel;


    /// <summary>
    /// Holds TableItemJacquardColorViewModel instances. Only this class changes it; outside code
    /// sees it through ColorSequenceCollection.
    /// </summary>
    public AsyncObservableCollection<ITableItemJacquardColorViewModel> ColorSequenceViewModels { get; } =
        new AsyncObservableCollection<ITableItemJacquardColorViewModel>();

    #endregion

    #region Construction and Destructions

    /// <summary>
    /// Subscribes to both data item events, builds the color view models, applies relief to them,
    /// then wraps the collection read-only. Later adds and removes show through that wrapper.
    /// </summary>
    public TableItemJacquardViewModel(TableJacquardViewModel parentViewModel, ITableItemRefJacquard tableDataItem)
        : base(parentViewModel, tableDataItem)
    {
        DataItem.TableItemChanged += OnTableItemChanged;
        DataItem.ItemsCollectionChanged += OnColorSequenceChanged;

        InitColorSequenceItems();
        // Runs after InitColorSequenceItems so that the color view models just created get their
        // relief state.
        UpdateRelief();
        ColorSequenceCollection = new ReadOnlyObservableCollection<ITableItemJacquardColorViewModel>(ColorSequenceViewModels);
    }

    #endregion

    #region Properties

    public string DebuggerDisplay => $"{nameof(TableItemJacquardViewModel)} {nameof(Key)} : {Key.Key}";

    public ReadOnlyObservableCollection<ITableItemJacquardColorViewModel> ColorSequenceCollection { get; }

    /// <summary>
    /// Setting a new color creates a fresh DataColor and goes through the ColorTableDataColor
    /// setter, so the change is recorded under that property's transaction. Comparing Color first
    /// avoids building a DataColor when nothing changes.
    /// </summary>
    public Color  Color
    {
        get => ColorTableDataColor.Color;
        set
        {
            if (ColorTableDataColor.Color != value)
            {
                ColorTableDataColor = new DataColor(value);
            }
        }
    }

    /// <summary>
    /// Like every editable property here, the setter writes nothing when the value is equal. The
    /// PropertyChanged notification is raised only from OnTableItemChanged, not here.
    /// </summary>
    public JacquardUseColors ColorUsage
    {
        get => DataItem.ColorUsage;
        set
        {
            if (ColorUsage != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.JacquardColorSwatch, () => DataItem.ColorUsage = value);
            }
        }
    }

    /// <summary>
    /// Read-only and has no case in OnTableItemChanged, so this class raises no notification for
    /// it.
    /// </summary>
    public ushort MainIndex => DataItem.MainIndex;

    public string Description
    {
        get => DataItem.Description;
        set
        {
            if (Description != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardDescription, 
                    () => DataItem.Description = value);
            }
        }
    }

    public int IndexOfReliefColor
    {
        get => DataItem.IndexOfReliefColor;
        set
        {
            if (IndexOfReliefColor != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardIndexOfReliefColor,
                    () => DataItem.IndexOfReliefColor = value);
            }
        }
    }

    /// <summary>
    /// Reads the same DataColor as Color.
    /// </summary>
    public Color  IndicatorColor => ColorTableDataColor.Color;

    /// <summary>
    /// Shows SortIndex as decimal text; for example, SortIndex 3 gives "3".
    /// </summary>
    public string IndicatorText => SortIndex.ToString();
    
    public DataColor ColorTableDataColor
    {
        get => DataItem.ColorTableDataColor;
        set
        {
            if (ColorTableDataColor != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardColorTableColorKey,
                    () => DataItem.ColorTableDataColor = value);
            }
        }
    }

    public UnionKeKeyOrId JacquardKnittingElement
    {
        get => DataItem.JacquardKnittingElement;
        set
        {
            if (JacquardKnittingElement != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardKnittingElement,
                    () => DataItem.JacquardKnittingElement = value);
            }
        }
    }

    /// <summary>
    /// Nullable, so a change from null to a value, or back to null, counts as a change and starts a
    /// transaction.
    /// </summary>
    public UnionKeKeyOrId?   NetPickupBlockKnittingElement
    {
        get => DataItem.NetPickupBlockKnittingElement;
        set
        {
            if (NetPickupBlockKnittingElement != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardNetPickupBlockKnittingElement,
                    () => DataItem.NetPickupBlockKnittingElement = value);
            }
        }
    }

    public UnionKeKeyOrId?   NetEndBlockKnittingElement
    {
        get => DataItem.NetEndBlockKnittingElement;
        set
        {
            if (NetEndBlockKnittingElement != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardNetEndBlockKnittingElement,
                    () => DataItem.NetEndBlockKnittingElement = value);
            }
        }
    }

    public UnionKeKeyOrId?   NetPickupIntarsiaKnittingElement
    {
        get => DataItem.NetPickupIntarsiaKnittingElement;
        set
        {
            if (NetPickupIntarsiaKnittingElement != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardNetPickupIntarsiaKnittingElement,
                    () => DataItem.NetPickupIntarsiaKnittingElement = value);
            }
        }
    }

    /// <summary>
    /// Only the Key fields are compared. Two Key16 values with the same Key count as equal, and no
    /// transaction is started.
    /// </summary>
    public Key16 NetPickupBlockColorKey
    {
        get => DataItem.NetPickupBlockColorKey;
        set
        {
            if (NetPickupBlockColorKey.Key != value.Key)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardNetPickupBlockColorKey,
                    () => DataItem.NetPickupBlockColorKey = value);
            }
        }
    }

    public Key16 NetEndBlockColorKey
    {
        get => DataItem.NetEndBlockColorKey;
        set
        {
            if (NetEndBlockColorKey.Key != value.Key)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardNetEndBlockColorKey,
                    () => DataItem.NetEndBlockColorKey = value);
            }
        }
    }

    /// <summary>
    /// Cached first color table item whose key equals NetEndBlockColorKey. If none matches,
    /// FirstOrDefault gives null, the cache stays empty, and each read searches again until a match
    /// is found.
    /// </summary>
    public ITableItemColorViewModel ColorNetEndBlockViewModel =>
        colorNetEndBlockViewModel ??=
            ParentViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(NetEndBlockColorKey));

    /// <summary>
    /// Same lazy lookup as ColorNetEndBlockViewModel, using NetPickupBlockColorKey. It is reset
    /// when that key changes.
    /// </summary>
    public ITableItemColorViewModel ColorNetPickupBlockViewModel =>
        colorNetPickupBlockViewModel ??=
            ParentViewModel.PatternProjectDataViewModel.TableColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(NetPickupBlockColorKey));

    /// <summary>
    /// Built once from the current JacquardKnittingElement. After that, OnTableItemChanged updates
    /// its UnionKeKeyOrId rather than rebuilding it.
    /// </summary>
    public IKnittingActionIdentifierViewModel JacquardKnittingActionIdentifierViewModel =>
        jacquardKnittingActionViewModel ??=
            new KnittingActionIdentifierViewModel(
                ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel,
                JacquardKnittingElement,
                false,
                false);

    /// <summary>
    /// Built on first read from NetPickupBlockKnittingElement. The default is the configuration's
    /// JacquardBlockStartKe when a pattern collection exists, otherwise an empty key.
    /// </summary>
    public IKnittingActionIdentifierWithInheritanceViewModel BlockJacquardStartKnittingActionIdentifierViewModel
    {
        get
        {
            if (blockJacquardStartKnittingActionViewModel is null)
            {
                var repositoryCollectionViewModel = ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel;
                var defaultUnionKeKeyOrId = new UnionKeKeyOrId(KeKey16.Empty);

                if (ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
                {
                    defaultUnionKeKeyOrId =
                        ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel
                                                                              .JacquardBlockStartKe;
                }

                blockJacquardStartKnittingActionViewModel =
                    new KnittingActionIdentifierWithInheritanceViewModel(repositoryCollectionViewModel,
                                                                         NetPickupBlockKnittingElement,
                                                                         defaultUnionKeKeyOrId);
                // Called after the field is assigned, because the update method does nothing while
                // the field is null. It sets the same default again from the configuration.
                UpdateDefaultBlockStartKnittingElement();
            }

            return blockJacquardStartKnittingActionViewModel;
        }
    }

    /// <summary>
    /// The constructor always receives an empty default. The configuration's JacquardBlockEndKe is
    /// applied right after by UpdateDefaultBlockEndKnittingElement, if a pattern collection exists.
    /// </summary>
    public IKnittingActionIdentifierWithInheritanceViewModel BlockJacquardEndKnittingActionIdentifierViewModel
    {
        get
        {
            if (blockJacquardEndKnittingActionViewModel is null)
            {
                var repositoryCollectionViewModel = ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel;
                var defaultUnionKeKeyOrId = new UnionKeKeyOrId(KeKey16.Empty);

                blockJacquardEndKnittingActionViewModel =
                    new KnittingActionIdentifierWithInheritanceViewModel(repositoryCollectionViewModel,
                                                                         NetEndBlockKnittingElement,
                                                                         defaultUnionKeKeyOrId);
                UpdateDefaultBlockEndKnittingElement();
            }

            return blockJacquardEndKnittingActionViewModel;
        }
    }

    /// <summary>
    /// Same pattern as the block end view model. The default comes from the configuration's
    /// JacquardIntarsiaStartKe, set by UpdateDefaultIntarsiaStartKnittingElement.
    /// </summary>
    public IKnittingActionIdentifierWithInheritanceViewModel IntarsiaJacquardStartKnittingActionIdentifierViewModel
    {
        get
        {
            if (intarsiaJacquardStartKnittingActionViewModel is null)
            {
                var repositoryCollectionViewModel = ParentViewModel.PatternProjectDataViewModel.RepositoryCollectionViewModel;
                var defaultUnionKeKeyOrId = new UnionKeKeyOrId(KeKey16.Empty);

                intarsiaJacquardStartKnittingActionViewModel =
                    new KnittingActionIdentifierWithInheritanceViewModel(repositoryCollectionViewModel,
                                                                         NetPickupIntarsiaKnittingElement,
                                                                         defaultUnionKeKeyOrId);
                UpdateDefaultIntarsiaStartKnittingElement();
            }

            return intarsiaJacquardStartKnittingActionViewModel;
        }
    }

    public ModuleSubTypes JacquardType
    {
        get => DataItem.JacquardType;
        set
        {
            if (JacquardType != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardModuleSubType,
                    () => DataItem.JacquardType = value);
            }
        }
    }

    public KwLayer KnittingLayer
    {
        get => DataItem.KnittingLayer;
        set
        {
            if (KnittingLayer != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardKwLayer,
                    () => DataItem.KnittingLayer = value);
            }
        }
    }

    public UnionKeKeyOrId NetBackNarrowerKnittingElement
    {
        get => DataItem.NetBackNarrowerKnittingElement;
        set
        {
            if (NetBackNarrowerKnittingElement != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardNetBackNarrowerKnittingElement,
                    () => DataItem.NetBackNarrowerKnittingElement = value);
            }
        }
    }

    public int NetBackNarrowerWidth
    {
        get => DataItem.NetBackNarrowerWidth;
        set
        {
            if (NetBackNarrowerWidth != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardNetBackNarrowerWidth,
                    () => DataItem.NetBackNarrowerWidth = value);
            }
        }
    }

    public Position<int> Offset
    {
        get => DataItem.Offset;
        set
        {
            if (Offset != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardOffset,
                    () => DataItem.Offset = value);
            }
        }
    }

    /// <summary>
    /// Builds a new Position from the current Y and goes through the Offset setter, so one
    /// JacquardOffset transaction records it. Example: Offset (2,5) with OffsetX = 7 becomes (7,5).
    /// </summary>
    public int OffsetX
    {
        get => DataItem.Offset.X;
        set
        {
            if (OffsetX != value)
            {
                Offset = new Position<int>(value, OffsetY);
            }
        }
    }

    /// <summary>
    /// Mirror of OffsetX: keeps X and replaces Y, through the same Offset transaction.
    /// </summary>
    public int OffsetY
    {
        get => DataItem.Offset.Y;
        set
        {
            if (OffsetY != value)
            {
                Offset = new Position<int>(OffsetX, value);
            }
        }
    }

    /// <summary>
    /// Fixed bounds for editors taken from ValueRanges. The setters in this class do not clamp to
    /// them.
    /// </summary>
    public int ValueRangeMaximumNetBackNarrowerWidth => ValueRanges.Table_Jacquard_NetBackNarrowerWidth_MaxValue;
    public int ValueRangeMinimumNetBackNarrowerWidth => ValueRanges.Table_Jacquard_NetBackNarrowerWidth_MinValue;

    public int ValueRangeMaximumOffsetY => ValueRanges.Table_Jacquard_OffsetY_MaxValue;
    public int ValueRangeMinimumOffsetY => ValueRanges.Table_Jacquard_OffsetY_MinValue;

    public int ValueRangeMaximumOffsetX => ValueRanges.Table_Jacquard_OffsetX_MaxValue;
    public int ValueRangeMinimumOffsetX => ValueRanges.Table_Jacquard_OffsetX_MinValue;
    
    public JacquardPictureSide PictureSide
    {
        get => DataItem.PictureSide;
        set
        {
            if (PictureSide != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardPictureSide,
                    () => DataItem.PictureSide = value);
            }
        }
    }

    public ushort JacquardSystemWorkflow
    {
        get => DataItem.JacquardSystemWorkflow;
        set
        {
            if (JacquardSystemWorkflow != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardSystemWorkflow,
                    () => DataItem.JacquardSystemWorkflow = value);
            }
        }
    }

    /// <summary>
    /// IndicatorText is derived from this value.
    /// </summary>
    public ushort SortIndex
    {
        get => DataItem.SortIndex;
        set
        {
            if (SortIndex != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardSortIndex,
                    () => DataItem.SortIndex = value);
            }
        }
    }

    public JacquardUseOfStitchLength StitchLengthUsage
    {
        get => DataItem.StitchLengthUsage;
        set
        {
            if (StitchLengthUsage != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardStitchLengthUsage,
                    () => DataItem.StitchLengthUsage = value);
            }
        }
    }

    public bool UseSecondColorSequence
    {
        get => DataItem.UseSecondColorSequence;
        set
        {
            if (UseSecondColorSequence != value)
            {
                TransactionManagerHelper.UseTransaction(
                    TransactionId.JacquardUseSecondColorSequence,
                    () => DataItem.UseSecondColorSequence = value);
            }
        }
    }

    #endregion

    #region ITableItemViewModel Members

    /// <summary>
    /// Two jacquard items are ordered by the difference of their Key.Key values. Example: keys 5
    /// and 3 give 2, so this item sorts after the other. Any other object falls back to the base
    /// comparison.
    /// </summary>
    public override int CompareTo(object obj)
    {
        // ReSharper disable once PatternAlwaysOfType
        if (obj is TableItemJacquardViewModel item)
        {
            return Key.Key - item.Key.Key;
        }

        return base.CompareTo(obj);
    }

    #endregion

    /// <summary>
    /// Handlers are stored in the weak event. Cleanup clears them all at once.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefJacquardProperties>> ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Only creates the color item through the data item and does not add it to the sequence; pass
    /// the result to AddJacquardColorItem.
    /// </summary>
    public IJacquardColorItemRef CreateJacquardColorItem()
    {
        return DataItem.CreateJacquardColorItem();
    }

    /// <summary>
    /// The view model is not created here. If the data item raises Added, OnColorSequenceChanged
    /// creates it, and this then finds it by data item reference. Returns null if no matching view
    /// model is in the collection at that moment.
    /// </summary>
    public ITableItemJacquardColorViewModel AddJacquardColorItem(IJacquardColorItemRef item)
    {
        DataItem.AddJacquardColorItem(item);
        return ColorSequenceViewModels.FirstOrDefault(itm => itm.DataItem == item);
    }

    /// <summary>
    /// Returns the data item's result. The matching view model is removed and cleaned up in
    /// OnColorSequenceChanged, not here.
    /// </summary>
    public bool RemoveJacquardColorItem(IJacquardColorItemRef item)
    {
        return DataItem.RemoveJacquardColorItem(item);
    }

    /// <summary>
    /// Raised together with Description in OnTableItemChanged.
    /// </summary>
    public string DisplayText => Description;

    /// <summary>
    /// Read-only; its notification comes from the ColorTableColorKey case.
    /// </summary>
    public Key16 ColorTableColorKey
    {
        get => DataItem.ColorTableColorKey;
    }

    #region ICleanup Members

    /// <summary>
    /// Detaches both data item handlers, so the data item no longer calls into this object. The
    /// lazy caches are nulled; any later read of their properties would rebuild them.
    /// </summary>
    public override void Cleanup()
    {
        // ReSharper disable DelegateSubtraction
        DataItem.TableItemChanged -= OnTableItemChanged;
        DataItem.ItemsCollectionChanged -= OnColorSequenceChanged;
        // ReSharper restore DelegateSubtraction

        jacquardKnittingActionViewModel      = null;
        blockJacquardStartKnittingActionViewModel       = null;
        blockJacquardEndKnittingActionViewModel     = null;
        intarsiaJacquardStartKnittingActionViewModel = null;

        itemChangedUiWeakEvent.Clear();

        colorNetEndBlockViewModel    = null;
        colorNetPickupBlockViewModel = null;
    }

    #endregion

    public override string ToString() => DebuggerDisplay;

    /// <summary>
    /// Pushes the current configured default into the block end view model, if it exists. It falls
    /// back to an empty key when there is no pattern collection.
    /// </summary>
    internal void UpdateDefaultBlockEndKnittingElement()
    {
        if (blockJacquardEndKnittingActionViewModel is not null)
        {
            var unionKeKeyOrId = new UnionKeKeyOrId(KeKey16.Empty);
            if (ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
            {
                unionKeKeyOrId =
                    ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.JacquardBlockEndKe;
            }

            blockJacquardEndKnittingActionViewModel.DefaultUnionKeKeyOrId = unionKeKeyOrId;
        }
    }

    /// <summary>
    /// Same as the block end update, using JacquardBlockStartKe for the block start view model.
    /// </summary>
    internal void UpdateDefaultBlockStartKnittingElement()
    {
        if (blockJacquardStartKnittingActionViewModel is not null)
        {
            var unionKeKeyOrId = new UnionKeKeyOrId(KeKey16.Empty);
            if (ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
            {
                unionKeKeyOrId =
                    ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.JacquardBlockStartKe;
            }

            blockJacquardStartKnittingActionViewModel.DefaultUnionKeKeyOrId = unionKeKeyOrId;
        }
    }

    /// <summary>
    /// Same as the block end update, using JacquardIntarsiaStartKe for the intarsia start view
    /// model.
    /// </summary>
    internal void UpdateDefaultIntarsiaStartKnittingElement()
    {
        if (intarsiaJacquardStartKnittingActionViewModel is not null)
        {
            var unionKeKeyOrId = new UnionKeKeyOrId(KeKey16.Empty);
            if (ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel is not null)
            {
                unionKeKeyOrId =
                    ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.JacquardIntarsiaStartKe;
            }

            intarsiaJacquardStartKnittingActionViewModel.DefaultUnionKeKeyOrId = unionKeKeyOrId;
        }
    }

    #region Methods

    /// <summary>
    /// Builds view models only from ColorSequence1Items. It adds them directly rather than through
    /// the UI thread helper, since it runs in the constructor.
    /// </summary>
    private void InitColorSequenceItems()
    {
        foreach (var item in DataItem.ColorSequence1Items)
        {
            var viewModel = new TableItemJacquardColorViewModel(this, item);
            ColorSequenceViewModels.Add(viewModel);
        }
    }

    #endregion

    #region Event handling

    /// <summary>
    /// Keeps ColorSequenceViewModels in step with the data item's color items. Adds and removes go
    /// through the Factory helpers that run them on the UI thread. Change types other than Added
    /// and Removed are ignored.
    /// </summary>
    private void OnColorSequenceChanged(object                                                  sender,
                                        EventArgs<JacquardColorItemsCollectionChangeType, IJacquardColorItemRef> e)
    {
        switch (e.FirstArgument)
        {
            case JacquardColorItemsCollectionChangeType.Added:
                var viewModel = new TableItemJacquardColorViewModel(this, e.SecondArgument);
                Factory.AddSyncToUiThread(ColorSequenceViewModels, viewModel);
                break;

            case JacquardColorItemsCollectionChangeType.Removed:
                // Matches by data item reference. If no view model holds that item, nothing is
                // removed or cleaned up.
                var removedItemViewModel = ColorSequenceViewModels.FirstOrDefault(itm => itm.DataItem == e.SecondArgument);
                if (removedItemViewModel is not null)
                {
                    // The view model leaves the collection before its Cleanup runs, so bindings
                    // stop seeing it before it is torn down.
                    Factory.RemoveSyncToUiThread(ColorSequenceViewModels, removedItemViewModel);
                    ((ICleanup)removedItemViewModel).Cleanup();
                }

                break;
        }
    }

    /// <summary>
    /// Turns each data item property change into PropertyChanged for that property and for any
    /// properties derived from it. Where a cached child view model exists, the new value is pushed
    /// into it.
    /// </summary>
    private void OnTableItemChanged(object sender, EventArgs<TableItemRefJacquardProperties> eventArgs)
    {
        switch (eventArgs.Argument)
        {
            case TableItemRefJacquardProperties.Key:
                OnPropertyChanged(() => Key);
                break;

            // Color is derived from ColorTableDataColor, so both are raised.
            case TableItemRefJacquardProperties.ColorTableDataColor:
                OnPropertyChanged(() => ColorTableDataColor);
                OnPropertyChanged(() => Color);
                break;

            case TableItemRefJacquardProperties.Description:
                OnPropertyChanged(() => Description);
                OnPropertyChanged(() => DisplayText);
                break;

            case TableItemRefJacquardProperties.ColorUsage:
                OnPropertyChanged(() => ColorUsage);
                break;

            // Only an already-built identifier view model is updated; an unbuilt one reads the
            // current value when first requested.
            case TableItemRefJacquardProperties.JacquardKnittingElement:
                OnPropertyChanged(() => JacquardKnittingElement);

                if (jacquardKnittingActionViewModel is not null)
                {
                    jacquardKnittingActionViewModel.UnionKeKeyOrId = JacquardKnittingElement;
                }

                break;

            // A NetHookWidth change is reported as a NetBackNarrowerKnittingElement change.
            // Listeners for NetHookWidth itself get only the forwarded events below.
            // case TableItemRefJacquardProperties.NetHookWidth: (other version)
            //     OnPropertyChanged(() => NetBackNarrowerKnittingElement);
            //     break;

            case TableItemRefJacquardProperties.IndexOfReliefColor:
                // A new relief color index is passed on by recomputing relief in every color view
                // model.
                OnPropertyChanged(() => IndexOfReliefColor);
                UpdateRelief();
                break;

            case TableItemRefJacquardProperties.JacquardType:
                OnPropertyChanged(() => JacquardType);
                break;

            case TableItemRefJacquardProperties.KnittingLayer:
                OnPropertyChanged(() => KnittingLayer);
                break;

            case TableItemRefJacquardProperties.NetBackNarrowerWidth:
                OnPropertyChanged(() => NetBackNarrowerWidth);
                break;

            // OffsetX and OffsetY are read from Offset, so all three are raised.
            case TableItemRefJacquardProperties.Offset:
                OnPropertyChanged(() => Offset);
                OnPropertyChanged(() => OffsetX);
                OnPropertyChanged(() => OffsetY);
                break;

            case TableItemRefJacquardProperties.PictureSide:
                OnPropertyChanged(() => PictureSide);
                break;

            case TableItemRefJacquardProperties.StitchLengthUsage:
                OnPropertyChanged(() => StitchLengthUsage);
                break;

            case TableItemRefJacquardProperties.UseSecondColorSequence:
                OnPropertyChanged(() => UseSecondColorSequence);
                break;

            case TableItemRefJacquardProperties.SortIndex:
                OnPropertyChanged(() => SortIndex);
                break;

            case TableItemRefJacquardProperties.ColorTableColorKey:
                OnPropertyChanged(() => ColorTableColorKey);
                break;

            // Keeps the block start view model's selected element in step with the data item; its
            // default is left as it is.
            case TableItemRefJacquardProperties.NetPickupBlockKnittingElement:
                OnPropertyChanged(() => NetPickupBlockKnittingElement);

                if (blockJacquardStartKnittingActionViewModel is not null)
                {
                    blockJacquardStartKnittingActionViewModel.UnionKeKeyOrId = NetPickupBlockKnittingElement;
                }

                break;

            case TableItemRefJacquardProperties.NetEndBlockKnittingElement:
                OnPropertyChanged(() => NetEndBlockKnittingElement);

                if (blockJacquardEndKnittingActionViewModel is not null)
                {
                    blockJacquardEndKnittingActionViewModel.UnionKeKeyOrId = NetEndBlockKnittingElement;
                }

                break;

            case TableItemRefJacquardProperties.NetPickupIntarsiaKnittingElement:
                OnPropertyChanged(() => NetPickupIntarsiaKnittingElement);

                if (intarsiaJacquardStartKnittingActionViewModel is not null)
                {
                    intarsiaJacquardStartKnittingActionViewModel.UnionKeKeyOrId = NetPickupIntarsiaKnittingElement;
                }

                break;

            case TableItemRefJacquardProperties.NetPickupBlockColorKey:
                OnPropertyChanged(() => NetPickupBlockColorKey);
                // The cache is cleared before the notification, so a binding that rereads
                // ColorNetPickupBlockViewModel resolves the new key.
                colorNetPickupBlockViewModel = null;
                OnPropertyChanged(() => ColorNetPickupBlockViewModel);
                break;

            case TableItemRefJacquardProperties.NetEndBlockColorKey:
                OnPropertyChanged(() => NetEndBlockColorKey);
                // Same ordering as the pickup block color: clear the cache, then notify.
                colorNetEndBlockViewModel = null;
                OnPropertyChanged(() => ColorNetEndBlockViewModel);
                break;

            case TableItemRefJacquardProperties.JacquardSystemWorkflow:
                OnPropertyChanged(() => JacquardSystemWorkflow);
                break;
        }
        
        // Runs for every argument, including ones with no case above, so both listeners always get
        // the raw property identifier.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefJacquardProperties>(eventArgs.Argument));
        ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefJacquardProperties>(eventArgs.Argument));
    }

    /// <summary>
    /// Filters to the concrete color view model type, which is the only type that has UpdateRelief,
    /// and calls it on each.
    /// </summary>
    private void UpdateRelief()
    {
        ColorSequenceViewModels.OfType<TableItemJacquardColorViewModel>().ForEach(itm => itm.UpdateRelief());
    }


    #endregion
}
