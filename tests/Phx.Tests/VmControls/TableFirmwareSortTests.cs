using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Xunit;

namespace Phx.Tests.VmControls
{
  // The parameter tables (stitch lengths, take-down, yarn carrier tables, ...) list their rows
  // through the table base's firmware sort: the firmware entries of the machine first, then the
  // own entries, each part by the sort number the user gives the rows.
  public class TableFirmwareSortTests
  {
    // Answers the members the sort reads: the table kind and firmware flag of an item, the item
    // of a row's view model.
    public class Answers : DispatchProxy
    {
      public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

      protected override object Invoke(MethodInfo targetMethod, object[] args)
      {
        return Values.TryGetValue(targetMethod.Name, out var value) ? value : null;
      }
    }

    private sealed class Row : TableItemBaseWrapperViewModel<ITableItemRefBase, ITableItemRefBaseViewModel<ITableItemRefBase>>
    {
      public Row(string name, bool isFirmware, ushort sortIndex) : base(CreateViewModel(isFirmware))
      {
        Name = name;
        SortIndex = sortIndex;
      }

      public string Name { get; }

      public override DataColor ItemColor { get; set; }

      public override ushort SortIndex { get; set; }

      protected override int GetMaxSortIndex() => 0;

      protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefBase, ITableItemRefBaseViewModel<ITableItemRefBase>>> GetInternalItems()
        => Enumerable.Empty<TableItemBaseWrapperViewModel<ITableItemRefBase, ITableItemRefBaseViewModel<ITableItemRefBase>>>();

      private static ITableItemRefBaseViewModel<ITableItemRefBase> CreateViewModel(bool isFirmware)
      {
        var item = DispatchProxy.Create<ITableItemRefParameterBase, Answers>();
        ((Answers)(object)item).Values["get_Kind"] = TableKind.StitchLength;
        ((Answers)(object)item).Values["get_IsFirmware"] = isFirmware;

        var viewModel = DispatchProxy.Create<ITableItemRefBaseViewModel<ITableItemRefBase>, Answers>();
        ((Answers)(object)viewModel).Values["get_DataItem"] = item;
        return viewModel;
      }
    }

    [Fact]
    public void FirmwareSort_PutsFirmwareRowsFirstThenOrdersBySortNumber()
    {
      var rows = new List<Row>
      {
        new Row("own 2", false, 2),
        new Row("firmware 5", true, 5),
        new Row("own 1", false, 1),
        new Row("firmware 3", true, 3),
      };
      var sort = new TableFirmwareCustomSort<ITableItemRefBase, ITableItemRefBaseViewModel<ITableItemRefBase>, Row>();

      rows.Sort((x, y) => sort.Compare(x, y));

      Assert.Equal(new[] { "firmware 3", "firmware 5", "own 1", "own 2" }, rows.Select(r => r.Name));
    }
  }
}
