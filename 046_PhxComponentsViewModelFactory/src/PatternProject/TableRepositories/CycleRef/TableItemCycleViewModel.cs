/*
 * Presents one cycle table row by wrapping its data item, editing its properties inside named
 * transactions and turning data-item changes into property-change notifications. Each setter
 * compares the new value with the current one and writes only on a change. The value setters for
 * counter name, behavior, minimum and maximum also mark the row as not overwritable in the same
 * transaction. The data item's TableItemChanged event reaches OnTableItemChanged, which raises the
 * affected property names and asks the child nodes to refresh their sort key when the index or
 * type changes. It then forwards the change to this row's ItemChanged subscribers and to the
 * parent table.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.StaticRepositories.CycleBehaviorType;
using System.Windows.Media;


using System;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using static Phx.Components.ViewModelFactory.Base.ValidationHelper;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;

[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemCycleViewModel : TableItemRefParameterBaseViewModel<TableCycleViewModel, ITableItemRefCycle,
    ITableItemNodeCycleViewModel, ITableItemRefNodeCycle>, ITableItemCycleViewModel
{
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
    public TableItemCycleViewModel(TableCycleViewModel parentViewModel, ITableItemRefCycle tableDataItem) : base(parentViewModel, tableDataItem)
    {
        // This subscription is removed again in Cleanup, which detaches the view model from its
        // data item.
        base.DataItem.TableItemChanged += OnTableItemChanged;
    }

    public ushort Counter => DataItem.Counter;

    public string? CounterName
    {
        get
        {
            return DataItem.CounterName;
        }
        set
        {
            // A null value is ignored, so this setter can never clear the counter name, and an
            // equal name starts no transaction.
            if (!Equals(CounterName, value) && value != null)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableCycle_SetCounterName, () =>
                {
                    IsOverwritable = false;
                    DataItem.CounterName = value;
                });
            }
        }
    }

    public CycleBehaviorType CycleBehavior
    {
        get
        {
            return DataItem.CycleBehavior;
        }
        set
        {
            if (CycleBehavior != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableCycle_CycleBehavior, () =>
                {
                    IsOverwritable = false;
                    DataItem.CycleBehavior = value;
                });
            }
        }
    }

    /// <summary>
    /// A new validator is built on every read, so the list of denied values always reflects the
    /// table's current rows. The rules are: not empty, none of the characters ()[]{}, not another
    /// row's editable index, and a direct index from 1 to 39.
    /// </summary>
    public Validator IndexValidation
    {
        get
        {
            var v = new Validator();
            v.AddRule(new DenyEmptyValueRule());
            var banned = new BannedStringRule() {BannedChars = "()[]{}"};
            v.AddRule(banned);
            var deniedValues = ParentViewModel.InternalItems.Select(itm => itm.RSIndexEditable).ToList();
            // Remove deletes only the first match, which is this row's own value. For example, row
            // values "3", "3", "5" with this row at "3" leave "3", "5", so a duplicate held by
            // another row is still denied.
            deniedValues.Remove(RSIndexEditable);
            var denyValues = new DenyValuesRule()
            {
                DeniedValues = deniedValues,
            };
            v.AddRule(denyValues);
            var rule = new IndexDirectRule() {Minimum = 1, Maximum = 39};
            v.AddRule(rule);
            return v;
        }
    }

    /// <summary>
    /// Enumerable.First throws if no behavior entry matches the current CycleBehavior.
    /// </summary>
    public ICycleBehaviorTypeItemViewModel CycleBehaviorTypeItemViewModel => ViewModel.Factory.GetCycleBehaviorTypeViewModel().Items
        .First(itm => itm.Value == CycleBehavior);

    public string DebuggerDisplay => $"{nameof(TableItemCycleViewModel)} {nameof(Key)} : {Key.Key}";

    public override string? IndicatorText
    {
        get
        {
            ushort? index;
            // A CycleSwitch row shows its index, or UndefinedIndex when no index is set. A Counter
            // row shows its counter name, a Direct row shows empty text, and any other type gives
            // null.
            switch (ItemType)
            {
                case TableItemCycleType.CycleSwitch:
                    index = RSIndex;
                    break;
                case TableItemCycleType.Counter:
                    return CounterName;
                case TableItemCycleType.Direct:
                    return string.Empty;
                default:
                    return null;
            }
            return index == null ? StaticTableItem.UndefinedIndex : index.ToString();
        }
    }

    public TableItemCycleType ItemType
    {
        get
        {
            return DataItem.ItemType;
        }
        set
        {
            if (ItemType != value)
            {
                // Changing the type leaves IsOverwritable untouched, unlike the value setters.
                TransactionManagerHelper.UseTransaction(TransactionId.TableCycle_SetCycleType, () => DataItem.ItemType = value);
            }
        }
    }

    public ushort MinValue
    {
        get
        {
            return DataItem.MinValue;
        }
        set
        {
            if (MinValue != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableCycle_SetMinValue, () =>
                {
                    IsOverwritable = false;
                    DataItem.MinValue = value;
                });
            }
        }
    }

    public ushort MaxValue
    {
        get
        {
            return DataItem.MaxValue;
        }
        set
        {
            if (MaxValue != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableCycle_SetMaxValue, () =>
                {
                    IsOverwritable = false;
                    DataItem.MaxValue = value;
                });
            }
        }
    }

    public ushort? RSIndex
    {
        get
        {
            return DataItem.RSIndex;
        }
        set
        {
            if (RSIndex != value)
                TransactionManagerHelper.UseTransaction(TransactionId.TableCycle_SetRsIndex, () => DataItem.RSIndex = value);
        }
    }

    /// <summary>
    /// Differs from IndicatorText in two ways: a CycleSwitch row with no index gives empty text
    /// rather than UndefinedIndex, and a Direct row gives DirectValueString.
    /// </summary>
    public string? RSIndexEditable
    {
        get
        {
            ushort? index;
            switch (ItemType)
            {
                case TableItemCycleType.CycleSwitch:
                    index = RSIndex;
                    break;
                case TableItemCycleType.Direct:
                    return StaticTableItem.DirectValueString;
                case TableItemCycleType.Counter:
                    return IndicatorText;
                default:
                    return null;
            }
            return index == null ? string.Empty : index.ToString();
        }
        set
        {
            if (RSIndexEditable != value)
            {
                // Numeric text such as "12" sets RSIndex to 12 and turns a Direct row back into
                // CycleSwitch. Text that is negative, above 65535 or not a number fails to parse
                // and falls through to the checks below.
                if (ushort.TryParse(value, out ushort newIndex))
                {
                    RSIndex = newIndex;
                    if (ItemType == TableItemCycleType.Direct)
                    {
                        ItemType = TableItemCycleType.CycleSwitch;
                    }
                    return;
                }
                // The direct marker switches only a CycleSwitch row to Direct, and RSIndex is kept
                // as it was.
                if (value?.Equals(StaticTableItem.DirectValueString) == true)
                {
                    // Direct value
                    if (ItemType == TableItemCycleType.CycleSwitch)
                    {
                        ItemType = TableItemCycleType.Direct;
                    }
                }

                // Null or empty text clears the index and turns a Direct row into CycleSwitch.
                // Text that matches none of these cases changes nothing.
                if (string.IsNullOrEmpty(value))
                {
                    RSIndex = null;
                    if (ItemType == TableItemCycleType.Direct)
                    {
                        ItemType = TableItemCycleType.CycleSwitch;
                    }
                }
            }
        }
    }

    #region Events

    public event System.EventHandler<EventArgs<TableItemRefCycleProperties>> ItemChanged
    {
        add
        {
            itemChangedUiWeakEvent.Add(value);
        }
        remove
        {
            itemChangedUiWeakEvent.Remove(value);
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the value for the modulation for a single patten
    /// </summary>
    /// <param name="singlePatternDataViewModel">The single pattern for which the modulation value is required.</param>
    /// <returns>The modulation values for the single pattern.</returns>
    public ITableItemSinglePatternValueCycleViewModel GetSinglePatternValueCycle(ISinglePatternDataViewModel singlePatternDataViewModel)
    {
        // Returns a new view model on every call.
        return new TableItemSinglePatternCycleValuesViewModel(this, singlePatternDataViewModel);
    }

    public override void Cleanup()
    {
        // The handler is unhooked and the subscribers are cleared before the base cleanup runs.
        base.DataItem.TableItemChanged -= OnTableItemChanged;
        itemChangedUiWeakEvent.Clear();
        base.Cleanup();
    }
    #endregion

    /// <inheritdoc />
    public override string ToString()
    {
        return DebuggerDisplay;
    }

    /// <inheritdoc />
    protected override ITableItemNodeCycleViewModel? OnNodeAdded(ITableItemRefNodeCycle newItem, bool initial)
    {
        // A node that already has a view model is skipped and null is returned. During initial
        // loading the node is added directly; later additions go through AddSyncToUiThread.
        if (NodeViewModels.All(itm => itm.NodeItem != newItem))
        {
            var item = new TableItemNodeCycleViewModel(this, newItem);
            if (initial)
            {
                NodeViewModels.Add(item);
            }
            else
            {
                NodeViewModels.AddSyncToUiThread(item);
            }
            return item;
        }
        return null;
    }

    /// <summary>
    /// Maps each data property to the view-model properties that depend on it. Arguments that are
    /// not listed still reach both events after the switch.
    /// </summary>
    private void OnTableItemChanged(object? sender, EventArgs<TableItemRefCycleProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefCycleProperties.Key:
                OnPropertyChanged(() => Key);
                break;
            case TableItemRefCycleProperties.ItemColor:
                OnPropertyChanged(() => ItemColor);
                OnPropertyChanged(() => IndicatorColor);
                break;
            case TableItemRefCycleProperties.IsFirmware:
                OnPropertyChanged(() => IsFirmware);
                break;
            case TableItemRefCycleProperties.IsFavorite:
                OnPropertyChanged(() => IsFavorite);
                break;
            case TableItemRefCycleProperties.IsOverwritable:
                OnPropertyChanged(() => IsOverwritable);
                break;
            case TableItemRefCycleProperties.RSIndex:
                OnPropertyChanged(() => RSIndex);
                OnPropertyChanged(() => RSIndexEditable);
                OnPropertyChanged(() => IndicatorText);
                // RSIndexSortable of every node is derived from RSIndex, so each node must
                // re-announce it.
                foreach (var nodeViewModel in NodeViewModels.OfType<TableItemNodeCycleViewModel>())
                {
                    nodeViewModel.UpdateIndex();
                }
                break;
            case TableItemRefCycleProperties.CounterName:
                OnPropertyChanged(() => CounterName);
                OnPropertyChanged(() => RSIndexEditable);
                OnPropertyChanged(() => IndicatorText);
                break;
            case TableItemRefCycleProperties.ItemType:
                OnPropertyChanged(() => ItemType);
                OnPropertyChanged(() => RSIndexEditable);
                OnPropertyChanged(() => IndicatorText);
                // Direct entries sort last, so the nodes' sort keys change with the type too.
                foreach (var nodeViewModel in NodeViewModels.OfType<TableItemNodeCycleViewModel>())
                {
                    nodeViewModel.UpdateIndex();
                }
                break;
            case TableItemRefCycleProperties.MinValue:
                OnPropertyChanged(() => MinValue);
                break;
            case TableItemRefCycleProperties.MaxValue:
                OnPropertyChanged(() => MaxValue);
                break;
            case TableItemRefCycleProperties.CycleBehavior:
                OnPropertyChanged(() => CycleBehavior);
                OnPropertyChanged(() => CycleBehaviorTypeItemViewModel);
                break;
            case TableItemRefCycleProperties.SortIndex:
                OnPropertyChanged(() => SortIndex);
                break;
            case TableItemRefCycleProperties.IsUsedInSintralFunction:
                OnPropertyChanged(() => IsUsedInSintralFunction);
                break;
            case TableItemRefCycleProperties.IsInSetup:
                OnPropertyChanged(() => IsInSetup);
                break;
            case TableItemRefCycleProperties.MatchingName:
                OnPropertyChanged(() => MatchingName);
                break;
            case TableItemRefCycleProperties.IsFromTemplate:
                OnPropertyChanged(() => IsFromTemplate);
                break;
        }
        // The row's own subscribers are notified first, then the parent table raises its event
        // with this row attached.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefCycleProperties>(e.Argument));
        ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefCycleProperties>(e.Argument));
    }
}
