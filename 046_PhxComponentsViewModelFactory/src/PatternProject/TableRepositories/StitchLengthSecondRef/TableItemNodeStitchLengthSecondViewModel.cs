/*
 * Wraps one node of a stitch-length-second table item for the UI. It shows the node's stored short
 * value in tenths and writes edits back scaled by ten. It also gives a sort key that ranks the
 * node by its owning item's index. The constructor subscribes to the node's NodeChanged event.
 * OnNodeChanged turns each data change into property notifications and re-raises it on this view
 * model's own NodeChanged event, and Cleanup undoes both. An edit to Value runs in a transaction
 * that also clears the owning item's IsOverwritable flag.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef
{
    using System;
    using System.ComponentModel;
    using System.Dynamic;
    using Base;
    using Base.Table.Node;
    using Data;
    using Data.PatternData;
    using Data.PatternData.Tables;
    using Extensions;
    using Infrastructure;

    public class TableItemNodeStitchLengthSecondViewModel : TableItemNodeBaseViewModel<TableStitchLengthSecondViewModel, ITableItemRefNodeStitchLengthSecond>, ITableItemNodeStitchLengthSecondViewModel
    {
        /// <summary>
        /// Holds the subscribers of NodeChanged; Cleanup empties it.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableItemNodeStitchLengthSecondViewModel(TableItemStitchLengthSecondViewModel parentViewModel, ITableItemRefNodeStitchLengthSecond node)
            : base(parentViewModel.ParentViewModel,  node)
        {
            // The base class receives the table view model, while this property keeps the owning
            // item view model, which both the sort key and the Value setter read.
            ParentViewModel = parentViewModel;
            this.NodeItem.NodeChanged += this.OnNodeChanged;
        }

        private TableItemStitchLengthSecondViewModel ParentViewModel { get; }

        /// <inheritdoc />
        public event EventHandler<EventArgs<TableItemRefNodeStitchLengthSecondProperties>> NodeChanged
        {
            add => this.itemChangedUiWeakEvent.Add(value);
            remove => this.itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// DirectValue items sort last at uint.MaxValue. For an item with index 3, the main node
        /// gives 3000 and a node with single pattern key 7 gives 3007, so keys of 1000 or more
        /// would reach into the next index's range. An item with no index gives null.
        /// </summary>
        public uint? NpsIndexSortable
        {
            get
            {
                if (this.ParentViewModel.ItemType == TableItemStitchLengthSecondType.DirectValue)
                {
                    return uint.MaxValue;
                }

                if (this.ParentViewModel.NpsIndex.HasValue)
                {
                    if (IsMainNode)
                    {
                        return this.ParentViewModel.NpsIndex.Value * 1000u;
                    }

                    return this.ParentViewModel.NpsIndex.Value * 1000u + this.NodeItem.SinglePatternKey.Key;
                }

                return null;
            }
        }

        public double? Value
        {
            get
            {
                // The node stores tenths, so a raw 25 reads as 2.5, and a null raw value stays
                // null.
                var rawValue = NodeItem.Value;
                if (!rawValue.HasValue)
                {
                    return null;
                }

                return rawValue.Value / 10d;
            }
            set
            {
                // Nullable Equals treats null against null as equal, so setting an unchanged value
                // opens no transaction.
                if (!Value.Equals(value))
                {
                    short? newValue = null;
                    if (value.HasValue)
                    {
                        // Math.Round defaults to rounding halves to even, so 0.25 becomes 2.5 and
                        // then 2, not 3.
                        newValue = (short)Math.Round(value.Value * 10);
                    }

                    // Clearing IsOverwritable and writing the value share one transaction under
                    // the ChangeStitchLengthSecondValue id.
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeStitchLengthSecondValue, () =>
                    {
                        this.ParentViewModel.IsOverwritable = false;
                        NodeItem.Value = newValue;
                    });
                }
            }
        }

        public ushort ValueRangeMaximumValue
        {
            get
            {
                return ValueRanges.Table_StitchLengthSecond_Value_MaxValue;
            }
        }

        public short ValueRangeMinimumValue
        {
            get
            {
                return ValueRanges.Table_StitchLengthSecond_Value_MinValue;
            }
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Detaching here stops the node from calling back into a view model that is being
            // discarded.
            this.NodeItem.NodeChanged -= this.OnNodeChanged;
            this.itemChangedUiWeakEvent.Clear();
        }

        /// <inheritdoc />
        private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeStitchLengthSecondProperties> e)
        {
            // Only Description and Value raise property notifications; any other argument still
            // reaches the forwarding below.
            switch (e.Argument)
            {
                // Handle all events explicit because of compatibility.
                // Missing or new types need to be handled here!
                case TableItemRefNodeStitchLengthSecondProperties.Description:
                    this.OnPropertyChanged(() => this.Description);
                    break;
                case TableItemRefNodeStitchLengthSecondProperties.Value:
                    this.OnPropertyChanged(() => this.Value);
                    break;
            }

            // Re-raises the change with this view model as sender, carrying the same property
            // argument.
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeStitchLengthSecondProperties>(e.Argument));
        }

        internal void UpdateIndex()
        {
            // NpsIndexSortable depends on the owning item's type and index, which this node does
            // not observe, so a call from outside is what refreshes it.
            this.OnPropertyChanged(() => this.NpsIndexSortable);
        }
    }
}
