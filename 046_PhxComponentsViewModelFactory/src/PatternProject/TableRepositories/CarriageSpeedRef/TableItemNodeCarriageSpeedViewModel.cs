/*
 * Exposes one node of a carriage speed item to the UI, wrapping its node data (`NodeItem`). It
 * keeps a typed reference to the owning item view model. The item's `ItemType` and `MsecIndex`
 * drive this node's sort key and speed limits. `Speed` converts between the stored integer and a
 * double scaled by 100, writing inside a transaction. Node data changes arrive in `OnNodeChanged`
 * and are re-raised on `NodeChanged`. The owning item calls `UpdateIndex` when its type or index
 * changes, and `UpdateMaxSpeed` re-notifies the maximum. `Cleanup` detaches from the node event.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Extensions;
using Phx.Framework;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef
{
    public class TableItemNodeCarriageSpeedViewModel : TableItemNodeBaseViewModel<TableCarriageSpeedViewModel, ITableItemRefNodeCarriageSpeed>, ITableItemNodeCarriageSpeedViewModel
    {
        #region Member

        /// <summary>
        /// Backs the `NodeChanged` event; `Cleanup` clears it.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        #endregion

        #region CTor

        /// <inheritdoc />
        public TableItemNodeCarriageSpeedViewModel(TableItemCarriageSpeedViewModel parentViewModel, ITableItemRefNodeCarriageSpeed node) :
            base(parentViewModel.ParentViewModel,node)
        {
            // The base constructor receives the table view model, so the owning item view model is
            // stored here for type and index lookups.
            ParentViewModel = parentViewModel;

            // Removed again in `Cleanup`.
            NodeItem.NodeChanged += OnNodeChanged;
        }

        #endregion

        #region Properties

        private TableItemCarriageSpeedViewModel ParentViewModel { get; }
        
        public uint? MsecIndexSortable
        {
            get
            {
                // `DirectValue` items sort after every indexed node.
                if(ParentViewModel.ItemType == TableItemCarriageSpeedType.DirectValue)
                {
                    return uint.MaxValue;
                }
                else if(ParentViewModel.MsecIndex != null)
                {
                    // The main node sorts at index × 1000, and other nodes add their pattern key,
                    // so nodes group under their index. Example: index 3 gives 3000 for the main
                    // node and 3012 for a node with key 12.
                    return IsMainNode ? (ParentViewModel.MsecIndex.Value * 1000u) : (ParentViewModel.MsecIndex.Value * 1000u + NodeItem.SinglePatternKey.Key);
                }

                // Without an index, and unless the type is `DirectValue`, there is no sort key.
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the speed in 100mm per second.
        /// </summary>
        /// <value>The speed.</value>
        public double? Speed
        {
            // The stored integer is divided by 100; a null speed stays null. Example: 250 reads as
            // 2.5.
            get => NodeItem.Speed / 100.0;
            set
            {
                // `Nullable.Equals` also treats null to null as unchanged, so no transaction is
                // opened.
                if (!Speed.Equals(value))
                {
                    ushort? newValue = null;
                    if (value != null)
                    {
                        // Scales back by 100 and rounds. Example: 2.504 becomes 250.4, stored as
                        // 250.
                        newValue = (ushort)Math.Round(value.Value * 100.0);
                    }

                    TransactionManagerHelper.UseTransaction(TransactionId.TCarriageSpeedSpeed, () =>
                    {
                        // Within the same transaction, the owning item is marked not overwritable
                        // before the speed is written.
                        ParentViewModel.IsOverwritable = false;
                        NodeItem.Speed = newValue;
                    });
                }
            }
        }

        /// <summary>
        /// Gets the minimum of the speed value range.
        /// </summary>
        /// <value>The speed minimum.</value>
        public double ValueRangeMinimumSpeed
        {
            get
            {
                // `MSEC0` and `MSEC1` have their own minimums; `Index` and `DirectValue` share the
                // general one.
                switch (ParentViewModel.ItemType)
                {
                    case TableItemCarriageSpeedType.MSEC0:
                        return SetupRanges.Table_CarriageSpeed_Speed0_MinValue;
                    case TableItemCarriageSpeedType.MSEC1:
                        return SetupRanges.Table_CarriageSpeed_Speed1_MinValue;
                }

                return SetupRanges.Table_CarriageSpeed_Speed_MinValue;
            }
        }

        /// <summary>
        /// Gets the increment of the speed value range.
        /// </summary>
        /// <value>The speed increment.</value>
        public double ValueRangeIncrement
        {
            get
            {
                // Chosen by item type in the same way as the minimum.
                switch (ParentViewModel.ItemType)
                {
                    case TableItemCarriageSpeedType.MSEC0:
                        return SetupRanges.Table_CarriageSpeed_Speed0_Increment;
                    case TableItemCarriageSpeedType.MSEC1:
                        return SetupRanges.Table_CarriageSpeed_Speed1_Increment;
                }

                return SetupRanges.Table_CarriageSpeed_Speed_Increment;
            }
        }

        /// <summary>
        /// Gets the maximum of the speed value range.
        /// </summary>
        /// <value>The speed maximum.</value>
        public double ValueRangeMaximumSpeed
        {
            get
            {
                // When a pattern collection is present, the maximum comes from machine data:
                // `VMaxS0` for `MSEC0`, `VMax` for every other type.
                if (ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null &&
                    true /* other version: ApplicationSettings.ApplicationKind != ApplicationKind.Simulator (no simulator application here) */)
                {
                    var pcVm = ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel;


                    switch (ParentViewModel.ItemType)
                    {
                        case TableItemCarriageSpeedType.MSEC0:
                            return pcVm.MachineDataViewModel.MachineData.Attrib.System.VMaxS0;
                        case TableItemCarriageSpeedType.MSEC1:
                            return pcVm.MachineDataViewModel.MachineData.Attrib.System.VMax;
                    }

                    // Types other than MSEC0 share the general machine maximum.
                    return pcVm.MachineDataViewModel.MachineData.Attrib.System.VMax;

                }
                else
                {
                    // Without a pattern collection, the `SetupRanges` constants apply per type.
                    switch (ParentViewModel.ItemType)
                    {
                        case TableItemCarriageSpeedType.MSEC0:
                            return SetupRanges.Table_CarriageSpeed_Speed0_MaxValue;
                        case TableItemCarriageSpeedType.MSEC1:
                            return SetupRanges.Table_CarriageSpeed_Speed1_MaxValue;
                    }

                    return SetupRanges.Table_CarriageSpeed_Speed_MaxValue;
                }
            }
        }

        #endregion

        #region Methods
        /// <inheritdoc />
        public event EventHandler<EventArgs<TableItemRefNodeCarriageSpeedProperties>> NodeChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            NodeItem.NodeChanged -= OnNodeChanged;

            itemChangedUiWeakEvent.Clear();
        }

        private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeCarriageSpeedProperties> e)
        {
            // Only `Description` and `Speed` have notifications here, but every argument is
            // re-raised below.
            switch (e.Argument)
            {
                case TableItemRefNodeCarriageSpeedProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;
                case TableItemRefNodeCarriageSpeedProperties.Speed:
                    OnPropertyChanged(() => Speed);
                    break;
            }

            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeCarriageSpeedProperties>(e.Argument));
        }

        internal void UpdateMaxSpeed()
        {
            // Only notifies; the value is recomputed on the next get.
            OnPropertyChanged(() => ValueRangeMaximumSpeed);
        }

        internal void UpdateIndex()
        {
            OnPropertyChanged(() => MsecIndexSortable);
        }
        #endregion
    }
}
