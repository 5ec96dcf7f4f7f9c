namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

using Phx.Components.Data.PatternData.Tables;

/// <summary>
/// The table item reference base ViewModel interface.
/// </summary>
public interface ITableItemRefBaseViewModel<out TDataTableItem> : ITableItemRefBaseViewModel
  where TDataTableItem : ITableItemRefBase
{
  /// <summary>
  /// Gets the data item.
  /// </summary>
  /// <value>The data item.</value>
  TDataTableItem DataItem { get; }

  /// <summary>
  /// Gets the parent ViewModel.
  /// </summary>
  /// <value>The parent ViewModel.</value>
  ITableRefBaseViewModel ParentViewModel { get; }
}
