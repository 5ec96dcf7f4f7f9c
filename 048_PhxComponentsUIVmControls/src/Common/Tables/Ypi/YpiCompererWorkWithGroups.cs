/*
 * Orders Ypi rows for group work. Firmware items sort ahead of all other items. Within each group,
 * rows are ordered by SortIndexForWorkWithGroup scaled by TableCustomSort.SubSubPower, and the
 * scaled difference is cast to int so that its sign decides the order. If either argument is not a
 * Ypi wrapper, the comparer reports the two as equal.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.Ypi
{
    using System.Collections;

    using Phx.Components.UI.VmControls.Common.Tables.Base;

    internal class YpiCompererWorkWithGroups : IComparer
    {
        /// <summary>
        /// A positive result places the left item after the right one.
        /// </summary>
        private const int LeftItemToUpper = 1;

        private const int LeftItemToLower = -1;

        public int Compare(object x, object y)
        {
            var tableItemLeft = x as TableItemYpiWrapperViewModel;

            if (tableItemLeft is not null)
            {
                var tableItemRight = y as TableItemYpiWrapperViewModel;

                if (tableItemRight is not null)
                {
                    if (tableItemLeft.ItemViewModel.IsFirmware)
                    {
                        if (!tableItemRight.ItemViewModel.IsFirmware)
                        {
                            return LeftItemToLower;
                        }
                    
                        // Both items are firmware, so only the sort index decides. For example,
                        // left index 2 and right index 5 give a negative result, and the left row
                        // comes first.
                        return (int)(tableItemLeft.SortIndexForWorkWithGroup * TableCustomSort.SubSubPower - 
                                     tableItemRight.SortIndexForWorkWithGroup * TableCustomSort.SubSubPower);
                        
                    }

                    if (tableItemRight.ItemViewModel.IsFirmware)
                    {
                        return LeftItemToUpper;
                    }

                    return (int)(tableItemLeft.SortIndexForWorkWithGroup * TableCustomSort.SubSubPower - 
                                 tableItemRight.SortIndexForWorkWithGroup * TableCustomSort.SubSubPower);
                }
            }

            return 0;
        }
    }
}
