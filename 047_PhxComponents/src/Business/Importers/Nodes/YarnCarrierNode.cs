/*
 * Writes collected yarn carrier entries into the yarn carrier tables of orders. The single-pattern
 * path updates carriers that already exist in each order used by the given patterns, matching them
 * by name, and skips source entries that have no match. The project path appends a copy of every
 * collected entry to the first order's table, and does nothing when there is no pattern collection
 * or no order. Entries must be collected through Add before either WriteData call.
 */
using System.Collections.Generic;
namespace Phx.Components.Business.Importers.Nodes
{
    internal class YarnCarrierNode : NodeBase
    {
        public override bool WriteData(Phx.Components.Data.PatternData.Pattern.IPatternCollection patternCollection, Phx.Components.Data.PatternData.Pattern.ISinglePatternData[] singlePatterns)
        {
            // get all needed orders
            foreach (Phx.Components.Data.PatternData.Pattern.IOrderData usedOrder in singlePatterns.Select(itm => itm.Order).Distinct().ToList())
            {
                // Distinct removes repeated orders, so patterns that share one order update that
                // order's table once.
                Phx.Components.Data.PatternData.Tables.ITableRefYc targetTable = usedOrder.TableYc;

                foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefYc sourceItem in items)
                {
                    // Names are compared ignoring case, and only the first matching carrier is
                    // updated.
                    Phx.Components.Data.PatternData.Tables.ITableItemRefYc targetItem = targetTable.FirstOrDefault(item => item.YarnCarrierSintralName.Equals(sourceItem.YarnCarrierSintralName, StringComparison.OrdinalIgnoreCase));

                    if (targetItem != null)
                    {
                        targetItem.EngagingWidthLeft = sourceItem.EngagingWidthLeft;
                        targetItem.EngagingWidthRight = sourceItem.EngagingWidthRight;
                        targetItem.NCCValue = sourceItem.NCCValue;
                        targetItem.MainNode.Description = sourceItem.MainNode.Description;
                        // The target's cabinet width is replaced only when the source width is not
                        // 90, and the target keeps its own yarn carrier type.
                        if (sourceItem.CabinetWidth != 90)
                        {
                            targetItem.SetTypeAndCabinetWidth(targetItem.YarnCarrierType, sourceItem.CabinetWidth);
                        }
                    }
                }
            }

            return true;
        }

        public override bool WriteData(Phx.Components.Data.PatternData.PatternProject.IPatternProjectData patternProjectData)
        {
            Phx.Components.Data.PatternData.Pattern.IOrderData? order = patternProjectData.PatternCollection?.Orders.FirstOrDefault();
            if (order != null)
            {
                Phx.Components.Data.PatternData.Tables.ITableRefYc targetTable = order.TableYc;
                foreach (Phx.Components.Data.PatternData.Tables.ITableItemRefYc item in items)
                {
                    // Each entry becomes a new item in the table, even if a carrier with the same
                    // name is already there.
                    Phx.Components.Data.PatternData.Tables.ITableItemRefYc targetItem = targetTable.CreateItem();
                    item.CopyTo(targetItem, true);
                    targetTable.Add(targetItem);
                }
            }
            return true;
        }

        public void Add(Phx.Components.Data.PatternData.Tables.ITableItemRefYc item)
        {
            items.Add(item);
        }

        public readonly List<Phx.Components.Data.PatternData.Tables.ITableItemRefYc> items = [];
    }
}
