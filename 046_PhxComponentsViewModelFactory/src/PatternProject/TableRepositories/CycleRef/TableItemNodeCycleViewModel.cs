/*
 * Wraps one node of a cycle table row, exposes the node's value for editing inside a transaction,
 * and derives a numeric sort key from the owning row. The base class receives the table view
 * model, while this class keeps the row itself so it can read the row's type and index. Node
 * changes from the data layer become property-change notifications and are re-raised on the node's
 * weak NodeChanged event. The row calls UpdateIndex whenever its index or type changes, so that
 * bound views re-read RSIndexSortable.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;

public class TableItemNodeCycleViewModel : TableItemNodeBaseViewModel<TableCycleViewModel, ITableItemRefNodeCycle>, ITableItemNodeCycleViewModel
{
    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

    public TableItemNodeCycleViewModel(TableItemCycleViewModel parentViewModel, ITableItemRefNodeCycle node) : base(parentViewModel.ParentViewModel, node)
    {
        // Hides the base ParentViewModel with the row, so the members below read the row rather
        // than the table.
        ParentViewModel = parentViewModel;
        NodeItem.NodeChanged += OnNodeChanged;
    }

    private TableItemCycleViewModel ParentViewModel { get; }

    public uint? RSIndexSortable
    {
        get
        {
            // Direct rows get uint.MaxValue and sort after every indexed row. With RSIndex 5, the
            // main node gets 5000 and a node whose SinglePatternKey.Key is 7 gets 5007. A row
            // without an index gives null.
            if (ParentViewModel.ItemType == TableItemCycleType.Direct)
            {
                return uint.MaxValue;
            }
            if (ParentViewModel.RSIndex != null)
            {
                if (IsMainNode)
                {
                    return (uint)ParentViewModel.RSIndex * 1000;
                }
                return (uint)ParentViewModel.RSIndex * 1000 + NodeItem.SinglePatternKey.Key;
            }
            return null;
        }
    }

    public ushort? Value
    {
        get
        {
            return NodeItem.Value;
        }
        set
        {
            if (Value != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.TableCycleNode_SetValue, () =>
                {
                    // Editing a node value marks the owning row as not overwritable, within the
                    // same transaction.
                    ParentViewModel.IsOverwritable = false;
                    NodeItem.Value = value;
                });
            }
        }
    }

    public ushort ValueRangeMaximumValue => ValueRanges.Table_Cycle_Max_MaxValue;

    public ushort ValueRangeMinimumValue => ValueRanges.Table_Cycle_Max_MinValue;

    public event System.EventHandler<EventArgs<TableItemRefNodeCycleProperties>> NodeChanged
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

    private void OnNodeChanged(object? sender, EventArgs<TableItemRefNodeCycleProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefNodeCycleProperties.Description:
                OnPropertyChanged(() => Description);
                break;
            case TableItemRefNodeCycleProperties.Value:
                OnPropertyChanged(() => Value);
                break;
        }
        // Subscribers are notified for every argument, including ones the switch does not handle.
        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeCycleProperties>(e.Argument));
    }

    /// <inheritdoc />
    public override void Cleanup()
    {
        // Unhooks from the node's data and drops every NodeChanged subscriber.
        NodeItem.NodeChanged -= OnNodeChanged;
        itemChangedUiWeakEvent.Clear();
    }

    internal void UpdateIndex()
    {
        // Raises a change for RSIndexSortable only; the row's own properties are announced by the
        // row itself.
        OnPropertyChanged(() => RSIndexSortable);
    }
}
