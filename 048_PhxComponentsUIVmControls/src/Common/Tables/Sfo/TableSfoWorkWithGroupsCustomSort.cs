/*
 * Orders SFO wrapper rows for the work-with-groups view: ascending by TableFournisseurIndex, then
 * by FournisseurGroup, then by SortIndexForWorkWithGroup.
 */
using System.Collections;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.Sfo
{
    internal class TableSfoWorkWithGroupsCustomSort : IComparer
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
                // Example: left index 3 and right index 1 give 1, so the left row sorts after the
                // right one.
                if (leftItem.TableFournisseurIndex > rightItem.TableFournisseurIndex)
                {
                    return LeftItemToUpper;
                }
                else if (leftItem.TableFournisseurIndex == rightItem.TableFournisseurIndex)
                {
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
                        var leftSortIndex = (int)(leftItem.SortIndexForWorkWithGroup * TableCustomSort.SubSubPower);
                        var rightSortIndex = (int)(rightItem.SortIndexForWorkWithGroup * TableCustomSort.SubSubPower);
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
