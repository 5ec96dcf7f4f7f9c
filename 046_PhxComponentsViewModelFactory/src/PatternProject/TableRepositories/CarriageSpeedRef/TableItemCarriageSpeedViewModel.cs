/*
 * Presents one carriage speed table row as a view model with child node view models and keeps
 * property notifications in step with the underlying data row. The constructor subscribes to the
 * row's TableItemChanged event. Each change raises PropertyChanged for the matching property,
 * fires the item's own weak ItemChanged event, and then forwards the change to the owning table
 * view model. Two check methods test whether a demand index has no tie to this item or to its
 * nodes. Cleanup detaches from the data row and clears the weak event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemCarriageSpeedViewModel : TableItemRefParameterNodeBaseViewModel<TableCarriageSpeedViewModel, ITableItemRefCarriageSpeed, ITableItemCarriageSpeedViewModel, ITableItemRefNodeCarriageSpeed, ITableItemNodeCarriageSpeedViewModel>, ITableItemCarriageSpeedViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        
        public TableItemCarriageSpeedViewModel(TableCarriageSpeedViewModel parentViewModel, ITableItemRefCarriageSpeed tableDataItem) : base(parentViewModel, tableDataItem)
        {
            DataItem.TableItemChanged += OnTableItemChanged;
        }

        /// <summary>
        /// Null when the parent table has no pattern collection view model, because the
        /// null-conditional operator stops the whole chain there.
        /// </summary>
        public IMachineData MachineData => ((TableCarriageSpeedViewModel)ParentViewModel).PatternCollectionViewModel?.MachineDataViewModel.MachineData;

        /// <summary>
        /// Returns true only when neither this item nor any of its nodes uses demandIndex as its
        /// firmware index. With no nodes the result rests on the item's own index alone; for
        /// example, item index 3 and demandIndex 5 give true.
        /// </summary>
        public bool CheckItemDemandNotRelatedToNodeDemandUsage(byte demandIndex)
        {
            if (FirmwareIndex != demandIndex)
            {
                if (NodeCollection.All(node => node.FirmwareIndex != demandIndex))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the usage check, this compares against the demand selected in production planning
        /// for each node, not against the node's own firmware index.
        /// </summary>
        public bool CheckItemDemandNotRelatedToNodeDemandProgram(byte demandIndex)
        {
            if (FirmwareIndex != demandIndex)
            {
                // For each node, the production planning is looked up by the order's planning key,
                // and its planning node by the order key and the pattern link's node number; the
                // first element's SelectedDemand is then taken. The query is lazy and runs inside
                // All below, which stops at the first match.
                var demands = NodeCollection.Select(n => ((TableItemNodeRefPlanningDemandViewModel)n.ParentViewModel.PatternCollectionViewModel.GetProductionPlanning(n.Order.PatternCollectionViewModel.OrderViewModel.DataOrder.ProductionPlanningKey).GetProductionPlanningNode(n.Order.PatternCollectionViewModel.OrderViewModel.DataOrder.Key, n.PatternLink.NodeOrder.NodeNumber)).ElementAt(0).SelectedDemand);

                return demands.All(demand => demand.FirmwareIndex != demandIndex);
            }
            return false;
        }
        public override event EventHandler<EventArgs<TableItemRefCarriageSpeedProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
            DataItem.TableItemChanged -= OnTableItemChanged;
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Property values that are not listed in the switch raise no PropertyChanged but are still
        /// forwarded through both events below.
        /// </summary>
        private void OnTableItemChanged(object sender, EventArgs<TableItemRefCarriageSpeedProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                case TableItemRefCarriageSpeedProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;
                case TableItemRefCarriageSpeedProperties.Name:
                    OnPropertyChanged(() => Name);
                    break;
                case TableItemRefCarriageSpeedProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;
                case TableItemRefCarriageSpeedProperties.FirmwareIndex:
                    OnPropertyChanged(() => FirmwareIndex);
                    break;
                case TableItemRefCarriageSpeedProperties.IsFirmware:
                    OnPropertyChanged(() => IsFirmware);
                    break;
                case TableItemRefCarriageSpeedProperties.SystemDefinition:
                    OnPropertyChanged(() => SystemDefinition);
                    break;
            }
            // Item listeners are notified before the table-level event fires, and each receives
            // its own argument instance.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefCarriageSpeedProperties>(eventArgs.Argument));
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefCarriageSpeedProperties>(eventArgs.Argument));
        }
    }
}
