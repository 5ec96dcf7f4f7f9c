using System.Collections;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.UI.VmControls.Common.Tables.Base;

/// <summary>
/// Berechnungsvariablen für IndexV1V5 wenn Haupsschrittimpuls
/// oder Unterschrittimpuls > 99 oder Schaltimpulse > 9999.
/// </summary>
public static class TableCustomSort
{
  /// <summary>
  /// Haupsschrittimpuls oder Unterschrittimpuls > 99 => SubPower = 10^2
  /// </summary>
  public static decimal SubPower = 100;
  /// <summary>
  /// Schaltimpulse > 9999 => SubPower = 10^4
  /// </summary>
  public static decimal SubSubPower = 10000;
}

/// <summary>
/// Stellt einen Vergleichsalgorithmus bereit, der Firmware-Einträge vor den übrigen Einträgen einsortiert.
/// Innerhalb beider Gruppen wird nach dem Sortierindex sortiert.
/// </summary>
/// <typeparam name="TDataTableItem"></typeparam>
/// <typeparam name="TItemViewModel"></typeparam>
/// <typeparam name="TWrapperItem"></typeparam>
internal class TableFirmwareCustomSort<TDataTableItem, TItemViewModel, TWrapperItem> : IComparer
  where TDataTableItem : ITableItemRefBase
  where TItemViewModel : ITableItemRefBaseViewModel<TDataTableItem>
  where TWrapperItem : TableItemBaseWrapperViewModel<TDataTableItem, TItemViewModel>
{
  /// <summary>
  /// Obere Vergleichsebene.
  /// </summary>
  private const int LeftItemToUpper = 1;

  /// <summary>
  /// Untere Vergleichsebene.
  /// </summary>
  private const int LeftItemToLower = -1;

  /// <summary>
  /// Vergleicht zwei Einträge, Firmware-Einträge werden zuerst einsortiert.
  /// </summary>
  /// <param name="x">Linker Wert.</param>
  /// <param name="y">Rechter Wert.</param>
  /// <returns>Ein negativer Wert, wenn <paramref name="x"/> vor <paramref name="y"/> steht, ein positiver Wert, wenn danach, sonst 0.</returns>
  public int Compare(object? x, object? y)
  {
    // Items that are not wrappers compare equal, so they keep no defined order relative to others.
    if (x is not TWrapperItem leftItem || y is not TWrapperItem rightItem)
    {
      return 0;
    }

    // Firmware items always sort before non-firmware items, regardless of sort index.
    if (leftItem.ItemViewModel.DataItem.IsFirmware())
    {
      if (rightItem.ItemViewModel.DataItem.IsFirmware() == false)
      {
        return LeftItemToLower;
      }

      // Within a group, ascending by SortIndex; e.g. indices 3 and 7 give -4, placing 3 first.
      return leftItem.SortIndex - rightItem.SortIndex;
    }
    else
    {
      if (rightItem.ItemViewModel.DataItem.IsFirmware())
      {
        return LeftItemToUpper;
      }

      // Same ascending SortIndex order for the non-firmware group; the subtraction assumes indices
      // are small enough not to overflow int.
      return leftItem.SortIndex - rightItem.SortIndex;
    }
  }
}


/// <summary>
/// Stellt einen Vergleichalgorithmus,der zum Arbeitsgängen passt.
/// </summary>
/// <typeparam name="TDataTableItem"></typeparam>
/// <typeparam name="TItemViewModel"></typeparam>
/// <typeparam name="TDataNode"></typeparam>
/// <typeparam name="TNodeViewModel"></typeparam>
/// <typeparam name="TWrapperItem"></typeparam>
internal partial class TableWorkWithOrdersCustomSort<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel, TWrapperItem> : IComparer
     where TDataTableItem : ITableItemRefParameterBase<TDataNode>
     where TItemViewModel : ITableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>
     where TDataNode : ITableItemRefNodeBase
     where TNodeViewModel : ITableItemNodeBaseViewModel<TDataNode>
     where TWrapperItem : TableItemBaseWrapperViewModel<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>
{
  /// <summary>
  /// Obere Vergleichsebene.
  /// </summary>
  private const int LeftItemToUpper = 1;

  /// <summary>
  /// Untere Vergleichsebene.
  /// </summary>
  private const int LeftItemToLower = -1;

}

/// <summary>
/// Stellt einen Vergleichalgorithmus,der zu Artikelgruppen passt.
/// </summary>
/// <typeparam name="TDataTableItem"></typeparam>
/// <typeparam name="TItemViewModel"></typeparam>
/// <typeparam name="TDataNode"></typeparam>
/// <typeparam name="TNodeViewModel"></typeparam>
/// <typeparam name="TWrapperItem"></typeparam>
internal partial class TableWorkWithGroupsCustomSort<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel, TWrapperItem> : IComparer
     where TDataTableItem : ITableItemRefParameterBase<TDataNode>
     where TItemViewModel : ITableItemRefParameterBaseViewModel<TDataTableItem, TNodeViewModel, TDataNode>
     where TDataNode : ITableItemRefNodeBase
     where TNodeViewModel : ITableItemNodeBaseViewModel<TDataNode>
     where TWrapperItem : TableItemBaseWrapperViewModel<TDataTableItem, TItemViewModel, TDataNode, TNodeViewModel>
{
  /// <summary>
  /// Obere Vergleichsebene.
  /// </summary>
  private const int LeftItemToUpper = 1;

  /// <summary>
  /// Untere Vergleichsebene.
  /// </summary>
  private const int LeftItemToLower = -1;
}
