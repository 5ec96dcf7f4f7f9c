/*
 * Wraps one stitch length table entry as a view model that edits its index, type and group through
 * transactions and keeps bindings in step with the data. The constructor subscribes to the entry's
 * TableItemChanged event and then registers the item with its stitch length group.
 * OnTableItemChanged turns each data change into property notifications and re-resolves the group
 * when the group key changes. It then forwards the change to its own weak ItemChanged listeners
 * and to the parent table. Cleanup removes the subscription and drops the weak listeners.
 */
using System.Diagnostics;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using static Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;

[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemStitchLengthViewModel :
    TableItemRefParameterBaseViewModel<TableStitchLengthViewModel, ITableItemRefStitchLength, ITableItemNodeStitchLengthViewModel,
        ITableItemRefNodeStitchLength>, ITableItemStitchLengthViewModel
{
    /// <summary>
    /// Cache behind TableItemStitchLengthGroupViewModel. UpdateStitchLengthGroup resets it to null
    /// whenever the group has to be looked up again.
    /// </summary>
    private ITableItemStitchLengthGroupViewModel tableItemStitchLengthGroupViewModel;

    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

    public TableItemStitchLengthViewModel(TableStitchLengthViewModel parentViewModel,
        ITableItemRefStitchLength tableDataItem)
        : base(parentViewModel, tableDataItem)
    {
        DataItem.TableItemChanged += OnTableItemChanged;

        UpdateStitchLengthGroup();
    }

    public Validator IndexValidation
    {
        get
        {
            // A fresh validator is built on every read, so the denied list reflects the table's
            // current items.
            var validator = new Validator();
            validator.AddRule(new DenyEmptyValueRule());
            var bannedCharsRule = new BannedStringRule { BannedChars = "()[]{}" };
            validator.AddRule(bannedCharsRule);
            
            var denyRule = new DenyValuesRule();
            // Every item's editable text is collected, and Remove then drops only the first entry
            // equal to this item's own text. If another item shows the same "5", one "5" remains
            // in the list and is still rejected. The direct-value text of a direct item is also
            // denied.
            var deniedValues = ParentViewModel.InternalItems.Select(itm => itm.NpIndexEditable).ToList();
            deniedValues.Remove(NpIndexEditable);
            denyRule.DeniedValues = deniedValues;
            validator.AddRule(denyRule);
            
            var isDirectValueRule = new IndexDirectRule
                { Minimum = decimal.One, Maximum = 500m };
            validator.AddRule(isDirectValueRule);
            return validator;
        }
    }
    
    
    public ITableItemSinglePatternValueStitchLengthGaugeNpMm
        GetSinglePatternValueStitchLength(PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel
            singlePatternDataViewModel)
    {
        // A new wrapper is returned on every call; nothing is cached here.
        return
            new TableItemSinglePatternStitchLengthValueViewModel(this, singlePatternDataViewModel);
    }

    public Key16 TableItemStitchLengthGroupKey
    {
        get => DataItem.TableItemStitchLengthGroupKey;
        set
        {
            // Equal values return early, so no transaction is opened for a no-op.
            if (TableItemStitchLengthGroupKey.Equals(value))
                return;

            TransactionManagerHelper.UseTransaction<Key16>(TransactionId.DefaultChangeValue,
                () => DataItem.TableItemStitchLengthGroupKey = value);
        }
    }

    /// <summary>
    /// The ??= keeps only a found group. When no group matches the key, the lookup runs again on
    /// every read until one does.
    /// </summary>
    public ITableItemStitchLengthGroupViewModel TableItemStitchLengthGroupViewModel =>
        tableItemStitchLengthGroupViewModel ??= 
            ParentViewModel.PatternProjectDataViewModel.TableStitchLengthGroupViewModel.Items.FirstOrDefault(itm =>
                itm.Key.Equals(TableItemStitchLengthGroupKey));

    #region NodeBase

    public override ITableItemRefNodeStitchLength CreateNode(Key16 designRegionKey)
    {
        // The new node starts with a copy of the main node's current gauge value under the same
        // gauge id, so it begins with the main node's lengths.
        var node = base.CreateNode(designRegionKey);

        var gaugeNpMmValue = node.CreateGaugeNpMmValue(MainNodeViewModel.CurrentNpMmValueViewModel.GaugeId);
        MainNodeViewModel.CurrentNpMmValueViewModel.StitchLengthGaugeNpMmValue.CopyTo(gaugeNpMmValue);
        node.AddGaugeNpMmValue(gaugeNpMmValue);

        return node;
    }
    
    #endregion
    
    public string DebuggerDisplay =>
        $"{nameof(TableItemStitchLengthViewModel)} {nameof(Key)} : {Key.Key}";

    public override string IndicatorText
    {
        get
        {
            // Direct items show no indicator. Index items show their number or the undefined-index
            // placeholder, and any other type yields null.
            return ItemType switch
            {
                TableItemStitchLengthType.Direct => string.Empty,
                TableItemStitchLengthType.Index => NpIndex.HasValue ? NpIndex.ToString() : StaticTableItem.UndefinedIndex,
                _ => null
            };
        }
    }
    

    public TableItemStitchLengthType ItemType
    {
        get => DataItem.ItemType;
        set
        {
            if (ItemType == value) return;
            TransactionManagerHelper.UseTransaction<TableItemStitchLengthType>(TransactionId.DefaultChangeValue,
                () => DataItem.ItemType = value);
        }
    }
    

    public ushort? NpIndex
    {
        get => DataItem.NpIndex;
        set
        {
            if (NpIndex == value)
                return;
            
            TransactionManagerHelper.UseTransaction<ushort?>(TransactionId.DefaultChangeValue,
                () => DataItem.NpIndex = value);
        }
    }

    /// <summary>
    /// Direct items sort as ushort.MaxValue (65535), after every numbered index. An index item with
    /// no number stays null.
    /// </summary>
    public ushort? NpIndexSortable => ItemType == TableItemStitchLengthType.Direct ? ushort.MaxValue : NpIndex;

    public string NpIndexEditable
    {
        get
        {
            return ItemType switch
            {
                TableItemStitchLengthType.Direct => StaticTableItem.DirectValueString,
                TableItemStitchLengthType.Index => NpIndex == null ? string.Empty : NpIndex.ToString(),
                _ => null
            };
        }
        set
        {
            // Input is tried in this order: a number, the direct-value text, then empty. "12" sets
            // NpIndex to 12 and the type to Index in two separate transactions. The direct-value
            // text switches the type but leaves the stored NpIndex as it was. Null or empty clears
            // the index and makes the item Index. Other text, such as "abc" or "70000", which is
            // beyond ushort range, is ignored.
            if (NpIndexEditable == value)
            {
                return;
            }
            if (ushort.TryParse(value, out var newIndex))
            {
                NpIndex = newIndex;
                ItemType = TableItemStitchLengthType.Index;
                return;
            }

            if (value == StaticTableItem.DirectValueString)
            {
                ItemType = TableItemStitchLengthType.Direct;
            }
            
            if (String.IsNullOrEmpty(value))
            {
                NpIndex = null;
                ItemType = TableItemStitchLengthType.Index;
            }
        }
    }

    public ITableStitchLengthViewModel TableStitchLengthViewModel => ParentViewModel;

    public event EventHandler<EventArgs<TableItemRefStitchLengthProperties>> ItemChanged
    {
        // Listeners are held through UiWeakEvent rather than a plain delegate field, and Cleanup
        // clears them all.
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    #region ICleanup

    public override void Cleanup()
    {
        // Detaching from the data item keeps it from calling back into this view model after
        // cleanup.
        DataItem.TableItemChanged -= OnTableItemChanged;
        itemChangedUiWeakEvent.Clear();
        base.Cleanup();
    }

    #endregion

    #region Object

    public override string ToString() => DebuggerDisplay;

    #endregion

    protected override ITableItemNodeStitchLengthViewModel OnNodeAdded(
        ITableItemRefNodeStitchLength newItem, bool initial)
    {
        // A node that is already wrapped returns null instead of producing a second view model.
        // During initial population the list is filled directly, and later additions go through
        // Factory.AddSyncToUiThread.
        if (NodeViewModels.All(itm => itm.NodeItem != newItem))
        {
            var node = new TableItemNodeStitchLengthViewModel(this, newItem);
            if (initial)
            {
                NodeViewModels.Add(node);
            }
            else
            {
                Factory.AddSyncToUiThread(NodeViewModels, node);    
            }

            return node;
        }

        return null;
    }

    private void UpdateStitchLengthGroup()
    {
        // Order matters here. The item first leaves the group it was cached under, then the cache
        // is cleared. The getter then finds the group for the current key, and the item joins it.
        // Clearing the cache first would leave the item registered in the old group.
        if (TableItemStitchLengthGroupViewModel != null)
            ((StitchLengthGroup.TableItemStitchLengthGroupViewModel)TableItemStitchLengthGroupViewModel).RemoveStitchLength(this);
        tableItemStitchLengthGroupViewModel = null;
        if (TableItemStitchLengthGroupViewModel != null)
            ((StitchLengthGroup.TableItemStitchLengthGroupViewModel)TableItemStitchLengthGroupViewModel).AddStitchLength(this);
        
        OnPropertyChanged(() => TableItemStitchLengthGroupViewModel);
        OnPropertyChanged(() => TableItemStitchLengthGroupKey);
    }
    
    private void OnTableItemChanged(object sender, EventArgs<TableItemRefStitchLengthProperties> e)
    {
        // ItemType and NpIndex changes also refresh NpIndexEditable and IndicatorText, which are
        // derived from both. A color change refreshes IndicatorColor as well.
        switch (e.Argument)
        {
            case TableItemRefStitchLengthProperties.Key:
                OnPropertyChanged(()=>Key);
                break;
            case TableItemRefStitchLengthProperties.IsFirmware:
                OnPropertyChanged(() => IsFirmware);
                break;
            case TableItemRefStitchLengthProperties.ItemColor:
                OnPropertyChanged(() => ItemColor);
                OnPropertyChanged(() => IndicatorColor);
                break;
            case TableItemRefStitchLengthProperties.IsFavorite:
                OnPropertyChanged(() => IsFavorite);
                break;
            case TableItemRefStitchLengthProperties.IsOverwritable:
                OnPropertyChanged(() => IsOverwritable);
                break;
            case TableItemRefStitchLengthProperties.SortIndex:
                OnPropertyChanged(() => SortIndex);
                break;
            case TableItemRefStitchLengthProperties.ItemType:
                OnPropertyChanged(() => ItemType);
                OnPropertyChanged(() => NpIndexEditable);
                OnPropertyChanged(() => IndicatorText);
                break;
            case TableItemRefStitchLengthProperties.NpIndex:
                OnPropertyChanged(() => NpIndex);
                OnPropertyChanged(() => NpIndexEditable);
                OnPropertyChanged(() => IndicatorText);
                break;
            case TableItemRefStitchLengthProperties.IsUsedInSintralFunction:
                OnPropertyChanged(() => IsUsedInSintralFunction);
                break;
            case TableItemRefStitchLengthProperties.IsInSetup:
                OnPropertyChanged(() => IsInSetup);
                break;
            case TableItemRefStitchLengthProperties.TableItemStitchLengthGroupKey:
                UpdateStitchLengthGroup();
                break;
            case TableItemRefStitchLengthProperties.MatchingName:
                OnPropertyChanged(() => MatchingName);
                break;
            case TableItemRefStitchLengthProperties.IsFromTemplate:
                OnPropertyChanged(() => IsFromTemplate);
                break;
            default:
                break;
        }

        // Forwarding happens for every argument, including those the switch ignores: first to this
        // item's weak listeners, then to the parent table.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefStitchLengthProperties>(e.Argument));
        
        ParentViewModel.FireItemChangeEvent(this,
            new EventArgs<TableItemRefStitchLengthProperties>(e.Argument));
        
    }
}
