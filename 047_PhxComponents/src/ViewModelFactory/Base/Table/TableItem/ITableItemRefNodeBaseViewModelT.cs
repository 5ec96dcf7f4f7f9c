namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;

/// <summary>
/// The table item reference base ViewModel interface for node item references.
/// </summary>
public interface ITableItemRefNodeBaseViewModelT : ITableItemRefBaseViewModel
{
  /// <summary>
  /// Gets the main node specific ViewModel.
  /// </summary>
  /// <value>The main node ViewModel specific.</value>
  ITableItemNodeBaseViewModel MainNodeViewModel { get; }

  /// <summary>
  /// Gets a value indicating whether this instance has sub nodes.
  /// </summary>
  /// <value><c>true</c> if this instance has sub nodes; otherwise, <c>false</c>.</value>
  bool HasSubNodes { get; }
}
