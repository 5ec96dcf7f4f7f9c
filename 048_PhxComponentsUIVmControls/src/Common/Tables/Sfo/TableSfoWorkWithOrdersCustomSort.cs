/*
 * Orders SFO wrapper rows for the work-with-orders view: ascending by TableFournisseurIndex, then
 * by FournisseurGroup, then by SortIndexForWorkWithOrder.
 */
using System.Collections;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.Sfo
{
    internal class TableSfoWorkWithOrdersCustomSort : IComparer
    {
        private const int LeftItemToUpper = 1;
        private const int LeftItemToLower = -1;

        public int Compare(object? x, object? y)
        {
            // Any pair where either side is not a TableItemSfoWrapperViewModel compares as equal
            // (0).
            if (x is TableItemSfoWrapperViewModel leftItem &&
            y is TableItemSfoWrapperViewModel rightItem)
            {
                if (leftItem.TableFournisseurIndex > rightItem.TableFournisseurIndex)
                {
                    return LeftItemToUpper;
                }
                else if (leftItem.TableFournisseurIndex == rightItem.TableFournisseurIndex)
                {
                    // Example: equal indexes with groups 2 and 5 give -1, so the left row sorts
                    // first.
                    if (leftItem.FournisseurGroup > rightItem.FournisseurGroup)
                    {
                        return LeftItemToUpper;
                    }
                    else if (leftItem.FournisseurGroup == rightItem.FournisseurGroup)
                    {
                        // Scaling by TableCustomSort.SubSubPower before the int cast keeps
                        // fractional sort indexes apart; values whose scaled forms truncate to the
                        // same integer still tie. The result is the signed difference, not just -1
                        // or 1.
                        var leftSortIndex = (int)(leftItem.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower);
                        var rightSortIndex = (int)(rightItem.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower);
                        return leftSortIndex - rightSortIndex;
                    }
                    else
                    {
                        return LeftItemToLower;
                    }
                }
                else
                {
                    return LeftItemToLower;
                }
            }
            else
            {
                return 0;
            }
        }
    }
}
