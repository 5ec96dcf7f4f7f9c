namespace Phx.Components.ViewModelFactory.Base.Table.Node;

using Phx.Components.Data.PatternData.Tables;

/// <summary>
/// The node item ViewModel definition.
/// </summary>
public interface ITableItemNodeBaseViewModel<out TDataNode> : ITableItemNodeBaseViewModel
  where TDataNode : ITableItemRefNodeBase
{
  /// <summary>
  /// Gets the node item.
  /// </summary>
  /// <value>The node item.</value>
  TDataNode NodeItem { get; }
}
