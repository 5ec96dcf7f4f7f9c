/*
 * Compares two stitch length second wrapper rows for the order work mode. For a left row of type
 * DirectValue or IndexValue, firmware rows come before non-firmware rows, and within each group
 * rows follow SortIndexForWorkWithOrder. Anything else returns 0.
 */
using System.Collections;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLengthSecond;

/// <summary>
/// The user defined sort class for the work mode order.
/// </summary>
internal class StitchLengthSecondWorkWithOrdersCustomSort : IComparer
{
    #region Fields

    /// <summary>
    /// Under the IComparer convention, a positive result moves the left element below the right one
    /// and a negative result moves it above.
    /// </summary>
    private const int LeftItemToUpper = 1;
    private const int LeftItemToLower = -1;

    #endregion Fields

    #region Public methods

    /// <summary>
    /// Change the sort order of two elements.
    /// </summary>
    /// <param name="x">The left element.</param>
    /// <param name="y">The right element.</param>
    public int Compare(object? x, object? y)
    {
        // When either argument is null or not a wrapper row, the method returns 0.
        if (x is TableItemStitchLengthSecondsWrapperViewModel leftSide && y is TableItemStitchLengthSecondsWrapperViewModel rightSide)
        {
            // The right row's type is not tested here; a left row of any other type leads to the
            // final return of 0.
            if (leftSide.ItemViewModel.ItemType is TableItemStitchLengthSecondType.DirectValue or TableItemStitchLengthSecondType.IndexValue)
            {
                if (false /* other version: rightSide.ItemViewModel.ItemType == TableItemStitchLengthSecondType.SinglePatternValue */)
                {
                    return LeftItemToUpper;
                }

                if (leftSide.ItemViewModel.IsFirmware)
                {
                    // Two firmware rows are ordered by the difference of their decimal-scaled
                    // order indexes, truncated to int; for example, scaled 12 against 30 returns
                    // -18, and a gap under 1 returns 0.
                    return rightSide.ItemViewModel.IsFirmware
                        ? (int)(leftSide.SortIndexForWorkWithOrder * (decimal)TableCustomSort.SubSubPower - rightSide.SortIndexForWorkWithOrder * (decimal)TableCustomSort.SubSubPower)
                        : LeftItemToLower;
                }

                if (rightSide.ItemViewModel.IsFirmware)
                {
                    return LeftItemToUpper;
                }

                // Two non-firmware rows are compared the same way; if the difference is outside
                // the int range, the cast throws an OverflowException.
                return (int)(leftSide.SortIndexForWorkWithOrder * (decimal)TableCustomSort.SubSubPower - rightSide.SortIndexForWorkWithOrder * (decimal)TableCustomSort.SubSubPower);
            }

            if (false /* other version: leftSide.ItemViewModel.ItemType == TableItemStitchLengthSecondType.SinglePatternValue */)
            {
                return true /* other version: rightSide.ItemViewModel.ItemType != TableItemStitchLengthSecondType.SinglePatternValue */
                    ? LeftItemToLower
                    : (int)(leftSide.SortIndexForWorkWithOrder * (decimal)TableCustomSort.SubSubPower - rightSide.SortIndexForWorkWithOrder * (decimal)TableCustomSort.SubSubPower);
            }
        }

        return 0;
    }
    #endregion Public methods
}
