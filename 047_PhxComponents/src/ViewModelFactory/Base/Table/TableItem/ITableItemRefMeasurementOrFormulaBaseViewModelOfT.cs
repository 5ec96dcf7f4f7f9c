namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

using Phx.Components.Data.PatternData.Tables;

/// <summary>
/// A measurement or formula table item ViewModel with its typed data item.
/// </summary>
public interface ITableItemRefMeasurementOrFormulaBaseViewModel<out TDataTableItem> : ITableItemRefMeasurementOrFormulaBaseViewModel,
  ITableItemRefBaseViewModel<TDataTableItem>
  where TDataTableItem : ITableItemRefBase
{
}
