/*
 * Presents one node of a stitch length group as a view model. The node stores its correction
 * values as whole hundredths in shorts; this view model turns them into doubles for display and
 * back on write. Each write runs in a transaction that also clears the owning group's
 * IsOverwritable flag. Change notices from the data node become property notifications and are
 * re-fired through a weak event. The owning group calls UpdateIndex when its NpgkIndex changes so
 * the sort key is refreshed, and Cleanup detaches this view model from the data node.
 */
using System;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup
{
    public class TableItemNodeStitchLengthGroupViewModel :
        TableItemNodeBaseViewModel<TableStitchLengthGroupViewModel, ITableItemRefNodeStitchLengthGroup>,
        ITableItemNodeStitchLengthGroupViewModel
    {
        /// <summary>
        /// Holds the NodeChanged subscribers through UiWeakEvent; the list is emptied in Cleanup.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new();

        /// <summary>
        /// The base receives the group's own parent, the table view model. The group itself is kept
        /// in ParentViewModel and supplies the fallback description, the index and the overwrite
        /// flag.
        /// </summary>
        public TableItemNodeStitchLengthGroupViewModel(TableItemStitchLengthGroupViewModel parentViewModel,
            ITableItemRefNodeStitchLengthGroup node) : base(
            parentViewModel.ParentViewModel, node)
        {
            ParentViewModel = parentViewModel;
            // Paired with the unsubscription in Cleanup; as long as it stays subscribed, the data
            // node keeps a reference to this view model.
            NodeItem.NodeChanged += OnNodeChanged;

        }

        private TableItemStitchLengthGroupViewModel ParentViewModel { get; }
        public ITableItemStitchLengthGroupViewModel TableItemStitchLengthGroupViewModel => ParentViewModel;

        public event EventHandler<
                EventArgs<TableItemRefNodeStitchLengthGroupProperties>>
            NodeChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        public string DescriptionWithInheritance
        {
            get
            {
                // Only null falls back to the group's main node description; an empty string is
                // returned as it is.
                if (Description is null)
                {
                    return ParentViewModel.MainNodeViewModel.Description;
                }
                return Description;
            }
        }

        public override void Cleanup()
        {
            NodeItem.NodeChanged -= OnNodeChanged;
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Stored as hundredths: a stored 125 reads as 1.25, and writing 1.256 stores
        /// Math.Round(125.6) = 126.
        /// </summary>
        public double? MmCorrectionValue
        {
            get =>
                NodeItem.MmCorrectionValue is null
                    ? null
                    : NodeItem.MmCorrectionValue / 100.0;

            set
            {
                // When the values are equal, including both null, no transaction is opened and the
                // node is not written.
                if (!MmCorrectionValue.Equals(value))
                {
                    short? newValue = null;
                    if (value.HasValue)
                    {
                        newValue = (short?)Math.Round(value.Value * 100);
                    }

                    TransactionManagerHelper.UseTransaction(
                        TransactionId.TableItemNodeStitchLengthGroupViewModel_MmCorrectionValue, () =>
                        {
                            // IsOverwritable is cleared inside the same transaction, so it is
                            // grouped with the value change as one unit.
                            ParentViewModel.IsOverwritable = false;
                            NodeItem.MmCorrectionValue = newValue;
                        });
                }
            }
        }

        public short ValueRangeMinimumMmCorrectionValue =>
            ValueRanges.Table_StitchLengthGroup_MmCorrectionValue_MinValue;

        public short ValueRangeMaximumMmCorrectionValue =>
            ValueRanges.Table_StitchLengthGroup_MmCorrectionValue_MaxValue;


        public short ValueRangeMinimumNpCorrectionValue =>
            ValueRanges.Table_StitchLengthGroup_NpCorrectionValue_MinValue;

        public short ValueRangeMaximumNpCorrectionValue =>
            ValueRanges.Table_StitchLengthGroup_NpCorrectionValue_MaxValue;

        /// <summary>
        /// Uses the same hundredths scaling and write path as MmCorrectionValue, applied to the NP
        /// value with its own transaction id.
        /// </summary>
        public double? NpCorrectionValue
        {
            get =>
                NodeItem.NpCorrectionValue is null
                    ? null
                    : NodeItem.NpCorrectionValue / 100.0;

            set
            {
                if (!NpCorrectionValue.Equals(value))
                {
                    short? newValue = null;
                    if (value.HasValue)
                    {
                        newValue = (short?)Math.Round(value.Value * 100);
                    }

                    TransactionManagerHelper.UseTransaction(
                        TransactionId.TableItemNodeStitchLengthGroupViewModel_NpCorrectionValue, () =>
                        {
                            ParentViewModel.IsOverwritable = false;
                            NodeItem.NpCorrectionValue = newValue;
                        });
                }
            }
        }

        /// <summary>
        /// The group's NpgkIndex is multiplied by 1000 and the node's pattern key is added. Index 3
        /// gives 3000 for the main node and 3007 for a node with key 7, so nodes stay inside their
        /// group's range while the key is under 1000.
        /// </summary>
        public uint NpgkIndexSortable =>
            IsMainNode ? ParentViewModel.NpgkIndex * 1000u
                : (ParentViewModel.NpgkIndex * 1000u) + (
                    NodeItem).SinglePatternKey.Key;

        /// <summary>
        /// Raises the matching property notification for the three handled properties. It then
        /// re-fires every argument, handled or not, to this view model's own subscribers.
        /// </summary>
        private void OnNodeChanged(object sender,
            EventArgs<TableItemRefNodeStitchLengthGroupProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefNodeStitchLengthGroupProperties.MmCorrectionValue:
                    OnPropertyChanged(() => MmCorrectionValue);
                    break;
                case TableItemRefNodeStitchLengthGroupProperties.NpCorrectionValue:
                    OnPropertyChanged(() => NpCorrectionValue);
                    break;
                case TableItemRefNodeStitchLengthGroupProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;
            }

            itemChangedUiWeakEvent.FireEvent(this,
                new EventArgs<TableItemRefNodeStitchLengthGroupProperties>(e.Argument));
        }

        /// <summary>
        /// Needed because NpgkIndexSortable depends on the group's NpgkIndex, which this node does
        /// not observe itself.
        /// </summary>
        internal void UpdateIndex()
        {
            OnPropertyChanged(() => NpgkIndexSortable);
        }
    }
}
