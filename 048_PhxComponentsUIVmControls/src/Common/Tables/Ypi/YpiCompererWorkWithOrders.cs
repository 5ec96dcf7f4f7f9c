/*
 * Orders Ypi rows for order work, with the same rules as the group comparer but using
 * SortIndexForWorkWithOrder. Firmware rows come before all non-firmware rows. Rows of the same
 * kind are ordered by the scaled sort-index difference cast to int. Arguments that are not Ypi
 * wrappers compare as equal.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.Ypi
{
    using System.Collections;

    using Phx.Components.UI.VmControls.Common.Tables.Base;

    internal class YpiCompererWorkWithOrders : IComparer
    {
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
                            // The left item is firmware and the right is not, so the left item
                            // sorts first.
                            return LeftItemToLower;
                        }
                    
                        return (int)(tableItemLeft.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower - 
                                     tableItemRight.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower);
                        
                    }

                    if (tableItemRight.ItemViewModel.IsFirmware)
                    {
                        return LeftItemToUpper;
                    }

                    return (int)(tableItemLeft.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower - 
                                 tableItemRight.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower);
                }
            }

            // A null argument or one of another type gives 0, so the sort treats the pair as
            // equal.
            return 0;
        }
    }
}
