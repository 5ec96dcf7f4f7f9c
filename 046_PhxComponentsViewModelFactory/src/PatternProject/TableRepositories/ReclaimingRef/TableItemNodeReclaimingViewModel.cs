/*
 * Presents one node of a reclaiming table item as a bindable view model. It reads and writes the
 * node's value and derives a sort key from the owning item's index. The constructor subscribes to
 * the node's NodeChanged event, and Cleanup detaches it again. Node changes become property-change
 * notifications and are then re-raised through a weak event to this view model's own NodeChanged
 * subscribers. Value edits run inside a transaction that also clears the owning item's overwrite
 * flag.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.Node;

using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef
{
    public class TableItemNodeReclaimingViewModel :
        TableItemNodeBaseViewModel<TableReclaimingViewModel, ITableItemRefNodeReclaiming>,
        ITableItemNodeReclaimingViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// The base class receives the owning item's parent, while the local ParentViewModel keeps
        /// the item itself, so PnpIndexSortable and the Value setter can reach the item.
        /// </summary>
        public TableItemNodeReclaimingViewModel(TableItemReclaimingViewModel parentViewModel, ITableItemRefNodeReclaiming node)
            : base(parentViewModel.ParentViewModel, node)
        {
            ParentViewModel = parentViewModel;
            NodeItem.NodeChanged += OnNodeChanged;
        }

        TableItemReclaimingViewModel ParentViewModel { get; }

        /// <summary>
        /// Nodes sort directly after their item: the main node gets PnpIndex * 1000, and other
        /// nodes add their pattern key, so index 3 with key 7 gives 3007. The result is null while
        /// the item has no PnpIndex.
        /// </summary>
        public uint? PnpIndexSortable
        {
            get
            {
                if (false /* ParentViewModel.ItemType == TableItemReclaimingType.CONTROL: other version */)
                    return uint.MaxValue;

                if (this.ParentViewModel.PnpIndex.HasValue)
                    if (IsMainNode)
                        return this.ParentViewModel.PnpIndex.Value * 1000u;
                    else
                        return this.ParentViewModel.PnpIndex.Value * 1000u + NodeItem.SinglePatternKey.Key;

                return null;
            }
        }

        /// <summary>
        /// PnpIndexSortable depends on the owning item's PnpIndex, which this class does not
        /// observe, so whoever changes that index calls this to refresh bindings.
        /// </summary>
        internal void UpdateIndex()
        {
            OnPropertyChanged(() => PnpIndexSortable);
        }

        /// <summary>
        /// The node stores tenths as a short: a stored 125 reads as 12.5. The setter scales by 10
        /// and uses Math.Round's default round-half-to-even, so 12.34 is stored as 123 and 0.25
        /// becomes 2, which reads back as 0.2. Null passes through unchanged.
        /// </summary>
        public double? Value
        {
            get
            {
                var value = NodeItem.Value;
                return value == null ? null : value.Value / 10.0;
            }
            set
            {
                if (Value != value)
                {
                    short? newValue = null;
                    if (value != null)
                        newValue = (short)Math.Round(value.Value * 10.0);

                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                    {
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.Value = newValue;
                    });
                }
            }
        }

        public double ValueRangeMaximum => ValueRanges.Table_Reclaiming_Value_MaxValue;

        public double ValueRangeMinimum => ValueRanges.Table_Reclaiming_Value_MinValue;

        public event EventHandler<EventArgs<TableItemRefNodeReclaimingProperties>> NodeChanged
        {
            add { this.itemChangedUiWeakEvent.Add(value); }
            remove { this.itemChangedUiWeakEvent.Remove(value); }
        }

        public override void Cleanup()
        {
            NodeItem.NodeChanged -= OnNodeChanged;
            this.itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Only Description and Value have local notifications, but every argument, matched or not,
        /// is forwarded to subscribers.
        /// </summary>
        private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeReclaimingProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefNodeReclaimingProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;

                case TableItemRefNodeReclaimingProperties.Value:
                    OnPropertyChanged(() => Value);
                    break;
            }

            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeReclaimingProperties>(e.Argument));
        }
    }
}
