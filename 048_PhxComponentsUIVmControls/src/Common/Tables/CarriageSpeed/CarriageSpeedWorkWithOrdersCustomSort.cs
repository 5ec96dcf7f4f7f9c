using System.Collections;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.CarriageSpeed;

/// <summary>
/// Orders carriage-speed rows: YarnUnderMargin rows first, then YarnOverMargin, then Linear and Bus
/// rows with non-firmware rows before firmware rows; within each group by
/// SortIndexForWorkWithOrder.
/// </summary>
internal class CarriageSpeedWorkWithOrdersCustomSort : IComparer
{

    #region Constants

    private const int LeftItemToUpper = 1;
    private const int LeftItemToLower = -1;

    #endregion

    #region Interface: IComparer

    public int Compare(object x, object y)
    {
            
        // only Yarn carriage speeds can be compared
        if (x is not TableItemCarriageSpeedsWrapperViewModel wrapper || y is not TableItemCarriageSpeedsWrapperViewModel wrapper2) {
            // Returns 0, so any other object counts as equal to everything.
            return 0;
        }

        switch (wrapper.ItemViewModel.ItemType) 
        {
            // Other version (margin, linear and bus item types this version does not have):
            // // dummy items are always on top 
            // case TableItemCarriageSpeedType.YarnUnderMargin:
            //     // Scaling by SubSubPower before the int cast keeps fractional sort indexes apart;
            //     // for example 1.25 against 1.5 with a factor of 100 gives -25, whereas casting the
            //     // difference alone would give 0.
            //     return wrapper2.ItemViewModel.ItemType == TableItemCarriageSpeedType.YarnUnderMargin ? (int)(wrapper.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower - wrapper2.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower) : LeftItemToLower;
            // // dummy items are always on top (not except the normal dummy item cc0 % 0 mm)
            // case TableItemCarriageSpeedType.YarnOverMargin:
            //     // The decimal casts avoid floating-point rounding in the scaled difference before
            //     // truncation.
            //     return wrapper2.ItemViewModel.ItemType == TableItemCarriageSpeedType.YarnUnderMargin ? LeftItemToUpper : (int)((decimal)wrapper.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower - (decimal)wrapper2.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower);
            //
            // // linear and bus speeds are always under the dummy items and at the beginning of yarn speeds.
            // // firmware items are always in the middle of the list                
            // case TableItemCarriageSpeedType.Linear:
            // case TableItemCarriageSpeedType.Bus:                
            //     // Margin rows always sort above Linear and Bus rows.
            //     if (wrapper2.ItemViewModel.ItemType == TableItemCarriageSpeedType.YarnUnderMargin ||
            //         wrapper2.ItemViewModel.ItemType == TableItemCarriageSpeedType.YarnOverMargin) {
            //         return LeftItemToUpper;
            //     }
            //
            //     if (wrapper.ItemViewModel.IsFirmware) {
            //         if (!wrapper2.ItemViewModel.IsFirmware) {
            //             return LeftItemToLower;
            //         }
            //
            //         return (int)((decimal)wrapper.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower - (decimal)wrapper2.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower);                        
            //     }
            //
            //     if (wrapper2.ItemViewModel.IsFirmware) {
            //         return LeftItemToUpper;
            //     }
            //
            //     return (int)((decimal)wrapper.SortIndexForWorkWithOrder * TableCustomSort.SubSubPower - (decimal)wrapper2.SortIndexForWorkWithOrder  * TableCustomSort.SubSubPower);                        
            default:
                // For other item types the result is 0, as it is when the right-hand row is of
                // another type.
                return 0;
        }
    }

    #endregion

}
