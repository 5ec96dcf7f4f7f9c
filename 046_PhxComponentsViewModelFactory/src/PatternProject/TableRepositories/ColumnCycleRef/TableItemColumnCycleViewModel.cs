/*
 * Presents one column-cycle table row for editing: setters skip unchanged values and write to the
 * data item inside a named transaction, and the CounterName, CycleBehavior, MinValue and MaxValue
 * setters also clear IsOverwritable in that same transaction. Changes on the data row arrive in
 * OnTableItemChanged. It raises property changes for the affected property and for the properties
 * derived from it, then forwards the change to this item's ItemChanged subscribers and to the
 * parent table. RSIndexEditable is the one text field that can change both RSIndex and ItemType.
 * Cleanup detaches from the data row and clears subscribers before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using ValidationHelper = Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;


using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.StaticRepositories.ColumnCycleBehaviorType;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;




/// <summary>
/// The TableItemColumnCycleViewModel class is used for displaying a single table item
/// </summary>
[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemColumnCycleViewModel : TableItemRefParameterBaseViewModel<TableColumnCycleViewModel, ITableItemRefColumnCycle, ITableItemNodeColumnCycleViewModel, ITableItemRefNodeColumnCycle>, ITableItemColumnCycleViewModel
{
    /// <summary>
    /// Backing store for ItemChanged; OnTableItemChanged raises it and Cleanup clears it.
    /// </summary>
    private readonly Infrastructure.UiWeakEvent itemChangedUiWeakEvent = new Infrastructure.UiWeakEvent();

    #region Constructors

    public TableItemColumnCycleViewModel(TableColumnCycleViewModel parentViewModel, ITableItemRefColumnCycle tableDataItem) : base(parentViewModel, tableDataItem)
    {
        // Undone in Cleanup; while subscribed, the data item's event holds a reference to this
        // view model.
        DataItem.TableItemChanged += OnTableItemChanged;
    }

    #endregion Public Constructors

    #region Public Properties

    public ushort Counter => DataItem.Counter;


    /// <summary>
    /// Gets or sets the name of the counter.
    /// </summary>
    /// <value>
    /// The name of the counter.
    /// </value>
    public string CounterName
    {
        get => DataItem.CounterName;
        set
        {
            // Null is ignored, so this setter cannot clear the counter name; an equal value opens
            // no transaction.
            if (CounterName != value && value != null)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.CycleTableChangeCounterName,
                    () =>
                    {
                        // Clearing IsOverwritable inside the same transaction ties that flag
                        // change to the name change.
                        IsOverwritable = false;
                        DataItem.CounterName = value;
                    });
            }
        }
    }

    /// <summary>
    /// Gets or sets the cycle behavior.
    /// </summary>
    /// <value>
    /// The cycle behavior.
    /// </value>
    public ColumnCycleBehaviorType CycleBehavior
    {
        get => DataItem.CycleBehavior;
        set
        {
            if (CycleBehavior != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.CycleTableChangeCycleType,
                    () =>
                    {
                        // As with the other value setters, the behavior write and the
                        // IsOverwritable reset share one transaction.
                        IsOverwritable = false;
                        DataItem.CycleBehavior = value;
                    });

                if (false /* other version: value == ColumnCycleBehaviorType.RepeatAlways || value == ColumnCycleBehaviorType.RepeatAlwaysSameValue (ColumnCycleBehaviorType holds no always-repeat behaviour) */)
                {
                    NodeViewModels.ForEach(x => x.Value = 1);
                }
            }
        }
    }

    public bool IsRepeatablePiece => CycleBehavior == ColumnCycleBehaviorType.RepeatablePiece;
    /// <summary>
    /// A new validator is built on every read, so its denied list reflects the table as it is now.
    /// The value must be non-empty, must contain none of the characters ()[]{}, must not match
    /// another row's RSIndexEditable, and must lie in 1 to 39.
    /// </summary>
    public Validator IndexValidation
    {
        get
        {
            var validator = new Validator();
            validator.AddRule(new DenyEmptyValueRule());
            var bannedCharsRule = new BannedStringRule
            {
                BannedChars = "()[]{}"
            };
            validator.AddRule(bannedCharsRule);

            var deniedValues = new DenyValuesRule();
            var invalidValues = ParentViewModel.InternalItems.Select(itm => itm.RSIndexEditable).ToList();
            // Remove drops only the first match, so this row's own text passes while a real
            // duplicate stays denied. With rows "1" (this one), "2" and "1", the list becomes "2"
            // and "1", and "1" is still rejected.
            invalidValues.Remove(RSIndexEditable);

            deniedValues.DeniedValues = invalidValues;
            validator.AddRule(deniedValues);

            var rInd = new ValidationHelper.IndexDirectRule {Minimum = decimal.One, Maximum = 39};
            validator.AddRule(rInd);

            return validator;
        }
    }

    /// <summary>
    /// First throws InvalidOperationException if no behavior type item has a value equal to the
    /// current CycleBehavior.
    /// </summary>
    public IColumnCycleBehaviorTypeItemViewModel CycleBehaviorTypeItemViewModel => ViewModelFactory.ViewModel.Factory.GetColumnCycleBehaviorTypeViewModel().Items
                                                                                                                      .First(itm => itm.Value == CycleBehavior);

    public string DebuggerDisplay => $"{nameof(TableItemColumnCycleViewModel)} {nameof(Key)} : {Key.Key}";

    /// <inheritdoc />
    public override string IndicatorText
    {
        get
        {
            // CycleSwitch rows show the index, or StaticTableItem.UndefinedIndex when it is unset.
            // Counter rows show the counter name, Direct rows show empty text, and any other type
            // yields null.
            switch (ItemType)
            {
                case TableItemColumnCycleType.CycleSwitch:
                    return RSIndex.HasValue ? RSIndex.ToString() : StaticTableItem.UndefinedIndex;
                case TableItemColumnCycleType.Counter:
                    return CounterName;
                case TableItemColumnCycleType.Direct:
                    return string.Empty;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Gets or sets the type of the item.
    /// </summary>
    /// <value>
    /// The type of the item.
    /// </value>
    public TableItemColumnCycleType ItemType
    {
        get => DataItem.ItemType;
        set
        {
            if (ItemType != value)
            {
                // Unlike the value setters, a type change leaves IsOverwritable as it is.
                TransactionManagerHelper.UseTransaction(TransactionId.CycleTableChangeCycleItemType,
                    () => DataItem.ItemType = value);
            }
        }
    }

    public ushort MaxValue
    {
        get => DataItem.MaxValue;
        set
        {
            if (MaxValue != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.CycleTableChangeMaxValue,
                    () =>
                    {
                        IsOverwritable = false;
                        DataItem.MaxValue = value;
                    }
                    );
            }
        }
    }

    public ushort MinValue
    {
        get => DataItem.MinValue;
        set
        {
            if (MinValue != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.CycleTableChangeMinValue,
                    () =>
                    {
                        IsOverwritable = false;
                        DataItem.MinValue = value;
                    }
                    );
            }
        }
    }

    /// <inheritdoc />
    public ushort? RSIndex
    {
        get => DataItem.RSIndex;
        set
        {
            if (RSIndex != value)
            {
                // No IsOverwritable reset here, so this write does not change that flag.
                TransactionManagerHelper.UseTransaction(TransactionId.CycleTableChangeRsIndex,
                     () => DataItem.RSIndex = value);
            }
        }
    }

    /// <inheritdoc />
    public string RSIndexEditable
    {
        get
        {
            // The getter differs from IndicatorText for CycleSwitch rows: an unset index shows as
            // empty text rather than the undefined marker. Direct rows show
            // StaticTableItem.DirectValueString.
            switch (ItemType)
            {
                case TableItemColumnCycleType.CycleSwitch:
                    return RSIndex.HasValue ? RSIndex.ToString() : string.Empty;
                case TableItemColumnCycleType.Direct:
                    return StaticTableItem.DirectValueString;
                case TableItemColumnCycleType.Counter:
                    return IndicatorText;
                default:
                    return null;
            }
        }
        set
        {
            if (RSIndexEditable != value)
            {
                // Numeric text such as "12" sets RSIndex to 12. A Direct row then becomes
                // CycleSwitch in a second transaction, after the index write. Counter rows keep
                // their type. Text outside the ushort range, such as "70000", fails to parse and
                // falls to the branch below.
                if (ushort.TryParse(value, out var val))
                {
                    RSIndex = (ushort)val;

                    if (ItemType == TableItemColumnCycleType.Direct)
                    {
                        ItemType = TableItemColumnCycleType.CycleSwitch;
                    }
                }
                else
                {
                    // Only a CycleSwitch row switches to Direct on the direct marker, and its
                    // RSIndex is left unchanged.
                    if (value == StaticTableItem.DirectValueString && ItemType == TableItemColumnCycleType.CycleSwitch)
                    {
                        ItemType = TableItemColumnCycleType.Direct;
                    }

                    // Null or empty text clears the index and turns a Direct row back into
                    // CycleSwitch. Any other non-numeric text that is not the direct marker
                    // changes nothing.
                    if (string.IsNullOrEmpty(value))
                    {
                        RSIndex = null;
                        if (ItemType == TableItemColumnCycleType.Direct)
                        {
                            ItemType = TableItemColumnCycleType.CycleSwitch;
                        }
                    }
                }
            }
        }
    }

    #endregion Public Properties

    /// <summary>
    /// Occurs when [item changed].
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefColumnCycleProperties>> ItemChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <inheritdoc />
    public override void Cleanup()
    {
        DataItem.TableItemChanged -= OnTableItemChanged;
        itemChangedUiWeakEvent.Clear();
        base.Cleanup();
    }

    public override string ToString()
    {
        return DebuggerDisplay;
    }
    #region Protected Members

    /// <inheritdoc />
    protected override ITableItemNodeColumnCycleViewModel OnNodeAdded(ITableItemRefNodeColumnCycle newItem, bool initial)
    {
        // Nodes are compared by reference, so a node that already has a view model returns null
        // instead of getting a second one.
        if (NodeViewModels.All(itm => !ReferenceEquals(itm.NodeItem, newItem)))
        {
            var tableItemViewModel = new TableItemNodeColumnCycleViewModel(this, newItem);
            // During initial loading, nodes go straight into the collection. Later additions go
            // through Factory.AddSyncToUiThread.
            if (initial)
            {
                NodeViewModels.Add(tableItemViewModel);
            }
            else
            {
                Factory.AddSyncToUiThread(NodeViewModels, tableItemViewModel);
            }

            return tableItemViewModel;
        }

        return null;
    }


    #endregion Protected Members

    private void OnTableItemChanged(object sender, EventArgs<TableItemRefColumnCycleProperties> e)
    {


        // Each data property raises its own view-model property plus the derived ones that read
        // it. For example, an ItemType change also refreshes IndicatorText and RSIndexEditable,
        // since both switch on the type.
        switch (e.Argument)
        {
            case TableItemRefColumnCycleProperties.Key:
                OnPropertyChanged(() => Key);
                break;
            case TableItemRefColumnCycleProperties.ItemColor:
                OnPropertyChanged(() => ItemColor);
                OnPropertyChanged(() => IndicatorColor);
                break;
            case TableItemRefColumnCycleProperties.IsFirmware:
                OnPropertyChanged(() => IsFirmware);
                break;
            case TableItemRefColumnCycleProperties.IsFavorite:
                OnPropertyChanged(() => IsFavorite);
                break;
            case TableItemRefColumnCycleProperties.IsOverwritable:
                OnPropertyChanged(() => IsOverwritable);
                break;
            case TableItemRefColumnCycleProperties.RSIndex:
                OnPropertyChanged(() => RSIndex);
                OnPropertyChanged(() => RSIndexEditable);
                OnPropertyChanged(() => IndicatorText);
                // Node view models of the concrete type recompute their index from the new
                // RSIndex; other node types are skipped by OfType.
                NodeViewModels.OfType<TableItemNodeColumnCycleViewModel>().ForEach(itm => itm.UpdateIndex());
                break;
            case TableItemRefColumnCycleProperties.CounterName:
                OnPropertyChanged(() => CounterName);
                // The counter name feeds RSIndexEditable through IndicatorText for Counter rows,
                // so both need refreshing.
                OnPropertyChanged(() => RSIndexEditable);
                OnPropertyChanged(() => IndicatorText);
                break;
            case TableItemRefColumnCycleProperties.ItemType:
                OnPropertyChanged(() => ItemType);
                OnPropertyChanged(() => IndicatorText);
                OnPropertyChanged(() => RSIndexEditable);
                break;
            case TableItemRefColumnCycleProperties.MinValue:
                OnPropertyChanged(() => MinValue);
                break;
            case TableItemRefColumnCycleProperties.MaxValue:
                OnPropertyChanged(() => MaxValue);
                break;
            case TableItemRefColumnCycleProperties.CycleBehavior:
                OnPropertyChanged(() => CycleBehavior);
                OnPropertyChanged(() => CycleBehaviorTypeItemViewModel);
                // CycleBehaviorTypeItemViewModel and IsRepeatablePiece are both computed from
                // CycleBehavior, so they are raised along with it.
                OnPropertyChanged(() => IsRepeatablePiece);
                break;
            case TableItemRefColumnCycleProperties.SortIndex:
                OnPropertyChanged(() => SortIndex);
                break;
            case TableItemRefColumnCycleProperties.MatchingName:
                OnPropertyChanged(() => MatchingName);
                break;
            case TableItemRefColumnCycleProperties.IsUsedInSintralFunction:
                OnPropertyChanged(() => IsUsedInSintralFunction);
                break;
            case TableItemRefColumnCycleProperties.IsInSetup:
                OnPropertyChanged(() => IsInSetup);
                break;
            case TableItemRefColumnCycleProperties.IsFromTemplate:
                OnPropertyChanged(() => IsFromTemplate);
                break;
        }

        // Forwarding happens for every argument, including ones no case above matches. This item's
        // subscribers are notified first, then the table-level ItemChanged.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefColumnCycleProperties>(e.Argument));
        ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefColumnCycleProperties>(e.Argument));

    }
}
