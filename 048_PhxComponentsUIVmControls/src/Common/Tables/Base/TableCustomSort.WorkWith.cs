using Phx.Components.UI.BasicControls.Extensions;

namespace Phx.Components.UI.VmControls.Common.Tables.Base;

// The comparisons of the two sorts that TableCustomSort.cs declares: as the firmware sort,
// firmware entries first, then by the sort number of the way of working, scaled like the
// tables' own sorts (CarriageSpeed, Sfo, ...) so that fractional sort numbers stay apart.

internal partial class TableWorkWithOrdersCustomSort<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel, TWrapperItem>
{
  /// <summary>
  /// Vergleicht zwei Einträge nach der Sortiernummer für das Arbeiten mit Arbeitsgängen.
  /// </summary>
  public int Compare(object? x, object? y)
  {
    if (x is not TWrapperItem leftItem || y is not TWrapperItem rightItem)
    {
      return 0;
    }

    bool leftIsFirmware = leftItem.ItemViewModel.DataItem.IsFirmware();
    if (leftIsFirmware != rightItem.ItemViewModel.DataItem.IsFirmware())
    {
      return leftIsFirmware ? LeftItemToLower : LeftItemToUpper;
    }

    return (int)(leftItem.SortIndexForWorkWithOrder * (decimal)TableCustomSort.SubSubPower - rightItem.SortIndexForWorkWithOrder * (decimal)TableCustomSort.SubSubPower);
  }
}

internal partial class TableWorkWithGroupsCustomSort<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel, TWrapperItem>
{
  /// <summary>
  /// Vergleicht zwei Einträge nach der Sortiernummer für das Arbeiten mit Artikelgruppen.
  /// </summary>
  public int Compare(object? x, object? y)
  {
    if (x is not TWrapperItem leftItem || y is not TWrapperItem rightItem)
    {
      return 0;
    }

    bool leftIsFirmware = leftItem.ItemViewModel.DataItem.IsFirmware();
    if (leftIsFirmware != rightItem.ItemViewModel.DataItem.IsFirmware())
    {
      return leftIsFirmware ? LeftItemToLower : LeftItemToUpper;
    }

    return (int)(leftItem.SortIndexForWorkWithGroup * (decimal)TableCustomSort.SubSubPower - rightItem.SortIndexForWorkWithGroup * (decimal)TableCustomSort.SubSubPower);
  }
}
