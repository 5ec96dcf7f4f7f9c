/*
 * Presents one node of a column cycle table item, exposing its value, its size modification text
 * and a sort key derived from the owning item's index. Edits go through transactions and also
 * clear the owning item's IsOverwritable flag. The node's NodeChanged event turns data changes
 * into property notifications and raises this view model's own NodeChanged event.
 */
using System;
using System.ComponentModel;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.Node;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;

public class TableItemNodeColumnCycleViewModel : TableItemNodeBaseViewModel<TableColumnCycleViewModel,
    ITableItemRefNodeColumnCycle>, ITableItemNodeColumnCycleViewModel
{
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();

    /// <summary>
    /// The base receives the table, while the owning item is kept separately for its index and its
    /// overwrite flag.
    /// </summary>
    public TableItemNodeColumnCycleViewModel(
        [NotNull] TableItemColumnCycleViewModel parentViewModel,
        [NotNull] ITableItemRefNodeColumnCycle node) : base(parentViewModel.ParentViewModel, node)
    {
        ParentViewModel = parentViewModel;
        NodeItem.NodeChanged += OnNodeChanged;
    }

    private TableItemColumnCycleViewModel ParentViewModel { get; }

    public uint? RSIndexSortable
    {
        get
        {
            if (false /* ParentViewModel.ItemType == TableItemColumnCycleType.MaterialGroundStripe: other version */)
            {
                return uint.MaxValue;
            }

            // Without an index on the owning item there is no sort key.
            if (ParentViewModel.RSIndex.HasValue)
            {
                // The index is scaled by 1000 and sub-nodes add their single pattern key: index 3
                // gives 3000 for the main node and 3007 for a node with key 7.
                return IsMainNode
                    ? ParentViewModel.RSIndex.Value * 1000u
                    : ParentViewModel.RSIndex.Value * 1000u + NodeItem.SinglePatternKey.Key;
            }

            return null;
        }
    }

    public ushort? Value
    {
        get => NodeItem.Value;
        set
        {
            if (Value != value)
            {
                // The overwrite flag and the new value are both set inside the one transaction
                // call.
                TransactionManagerHelper.UseTransaction(TransactionId.TextKeyboardChanged, () =>
                {
                    ParentViewModel.IsOverwritable = false;
                    NodeItem.Value = value;
                });
            }
        }
    }
    public string SizeModificationText
    {
        get => NodeItem.SizeModificationText;
        set
        {
            if (SizeModificationText != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.GenericTextBoxChanged, () =>
                {
                    ParentViewModel.IsOverwritable = false;
                    NodeItem.SizeModificationText = value;
                });
            }
        }
    }

    /// <summary>
    /// Fixed limits taken from the value range constants.
    /// </summary>
    public ushort ValueRangeMaximumValue => ValueRanges.Table_Cycle_Max_MaxValue;
    public ushort ValueRangeMinimumValue => ValueRanges.Table_Cycle_Max_MinValue;

    public new event EventHandler<EventArgs<TableItemRefNodeColumnCycleProperties>> NodeChanged
    {
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Only value and description changes raise property notifications, but every argument is still
    /// forwarded on NodeChanged.
    /// </summary>
    private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeColumnCycleProperties> e)
    {
        switch (e.Argument)
        {
            case TableItemRefNodeColumnCycleProperties.Value:
                this.OnPropertyChanged(() => Value);
                break;
            case TableItemRefNodeColumnCycleProperties.Description:
                this.OnPropertyChanged(() => Description);
                break;
            // case TableItemRefNodeColumnCycleProperties.SizeModification: (other version)
            //     this.OnPropertyChanged(() => SizeModificationText);
            //     break;
        }

        itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeColumnCycleProperties>(e.Argument));
    }

    /// <summary>
    /// Detaches from the node and drops subscribers.
    /// </summary>
    public override void Cleanup()
    {
        NodeItem.NodeChanged -= OnNodeChanged;
        itemChangedUiWeakEvent.Clear();
    }

    /// <summary>
    /// Raises the only change notification RSIndexSortable gets, since nothing else in this class
    /// announces it.
    /// </summary>
    internal void UpdateIndex()
    {
        this.OnPropertyChanged(() => RSIndexSortable);
    }
}
