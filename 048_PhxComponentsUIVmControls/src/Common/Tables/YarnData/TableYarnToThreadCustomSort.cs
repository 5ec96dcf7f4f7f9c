/*
 * Two comparers that reset sort installs as the table view's CustomSort. Both order rows by wheel
 * key ascending, then by the single pattern's sort index, then by pattern name. The orders variant
 * uses the index within the order and the groups variant the index within the group; otherwise
 * their steps are the same. Any pair where either side is not a row compares as equal.
 */
using System.Collections;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.YarnData;

internal class TableYarnDataWorkWithOrdersCustomSort : IComparer
{

    /// <summary>
    /// A positive result places the left row after the right one.
    /// </summary>
    private const int LeftItemToUpper = 1;
    private const int LeftItemToLower = -1;

    public int Compare(object? x, object? y)
    {
        if (x is TableYarnDataItemViewModel left)
        {
            if (y is TableYarnDataItemViewModel right)
            {
                // For example, wheel 3 against wheel 2 returns 1, so the row on wheel 3 follows.
                if (left.MeasureWheelKey > right.MeasureWheelKey)
                {
                    return LeftItemToUpper;
                }

                if (left.MeasureWheelKey == right.MeasureWheelKey)
                {
                    // Reads SinglePatternDataViewModel directly, so every row compared here is
                    // expected to resolve a single-pattern view model.
                    if (left.SinglePatternDataViewModel.SortIndexInOrder > right.SinglePatternDataViewModel.SortIndexInOrder)
                    {
                        return LeftItemToUpper;
                    }

                    // Equal indexes with different names fall back to Comparer.Default, which
                    // orders strings by the current culture.
                    if (left.SinglePatternDataViewModel.SortIndexInOrder == right.SinglePatternDataViewModel.SortIndexInOrder
                        && left.SinglePatternDataViewModel.Name != right.SinglePatternDataViewModel.Name)
                    {
                        return Comparer.Default.Compare(left.SinglePatternDataViewModel.Name, right.SinglePatternDataViewModel.Name);
                    }

                    // With the same name, returns the difference of both indexes, each scaled by
                    // TableCustomSort.SubSubPower and cut to an int.
                    if (left.SinglePatternDataViewModel.Name == right.SinglePatternDataViewModel.Name)
                    {
                        int xValue = (int)((decimal)left.SinglePatternDataViewModel.SortIndexInOrder * (decimal)TableCustomSort.SubSubPower);
                        int yValue = (int)((decimal)right.SinglePatternDataViewModel.SortIndexInOrder * (decimal)TableCustomSort.SubSubPower);
                        return xValue - yValue;
                    }
                }

                // Reached when left's wheel is lower, or when wheels match but left's index is
                // lower and the names differ.
                return LeftItemToLower;
            }
        }

        // Reached when either object is not a row.
        return 0;
    }
}

/// <summary>
/// Same steps as the orders comparer, but using the sort index within the group.
/// </summary>
internal class TableYarnDataWorkWithGroupsCustomSort : IComparer
{

    private const int LeftItemToUpper = 1;
    private const int LeftItemToLower = -1;

    public int Compare(object? x, object? y)
    {
        if (x is TableYarnDataItemViewModel left)
        {
            if (y is TableYarnDataItemViewModel right)
            {

                if (left.MeasureWheelKey > right.MeasureWheelKey)
                {
                    return LeftItemToUpper;
                }

                if (left.MeasureWheelKey == right.MeasureWheelKey)
                {
                    // For example, on the same wheel, group index 4 against 2 returns 1, so the
                    // left row follows.
                    if (left.SinglePatternDataViewModel.SortIndexInGroup > right.SinglePatternDataViewModel.SortIndexInGroup)
                    {
                        return LeftItemToUpper;
                    }

                    if (left.SinglePatternDataViewModel.SortIndexInGroup == right.SinglePatternDataViewModel.SortIndexInGroup
                        && left.SinglePatternDataViewModel.Name != right.SinglePatternDataViewModel.Name)
                    {
                        return Comparer.Default.Compare(left.SinglePatternDataViewModel.Name, right.SinglePatternDataViewModel.Name);
                    }

                    // With the same name, returns the difference of the group indexes, each scaled
                    // by TableCustomSort.SubSubPower and cut to an int.
                    if (left.SinglePatternDataViewModel.Name == right.SinglePatternDataViewModel.Name)
                    {
                        int xValue = (int)((decimal)left.SinglePatternDataViewModel.SortIndexInGroup * (decimal)TableCustomSort.SubSubPower);
                        int yValue = (int)((decimal)right.SinglePatternDataViewModel.SortIndexInGroup * (decimal)TableCustomSort.SubSubPower);
                        return xValue - yValue;
                    }
                }

                // Reached when left's wheel is lower, or when the wheels match, left's group index
                // is lower and the names differ.
                return LeftItemToLower;

            }
        }

        return 0;
    }
}
