namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

using System.Collections.ObjectModel;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

/// <summary>
/// The table item reference base ViewModel interface for node item references.
/// </summary>
public interface ITableItemRefNodeBaseViewModel<out TDataTableItem, TNodeViewModel, TDataNode>
  : ITableItemRefBaseViewModel<TDataTableItem>, ITableItemRefNodeBaseViewModelT
  where TDataTableItem : ITableItemRefNodesProviderBase<TDataNode>
  where TNodeViewModel : ITableItemNodeBaseViewModel<TDataNode> where TDataNode : ITableItemRefNodeBase
{
  /// <summary>
  /// Gets the data item.
  /// </summary>
  /// <value>The data item.</value>
  new TDataTableItem DataItem { get; }

  /// <summary>
  /// Gets the main node specific ViewModel.
  /// </summary>
  /// <value>The main node ViewModel specific.</value>
  new TNodeViewModel MainNodeViewModel { get; }

  /// <summary>
  /// Gets the node collection.
  /// </summary>
  /// <value>The node collection.</value>
  ReadOnlyObservableCollection<TNodeViewModel> NodeCollection { get; }

  /// <summary>
  /// Adds the specified node.
  /// </summary>
  /// <param name="node">The node.</param>
  /// <returns>TNodeViewModel.</returns>
  TNodeViewModel AddNode([NotNull] TDataNode node);

  /// <summary>
  /// Creates a node for a sub design region.
  /// </summary>
  /// <returns>TDataNode.</returns>
  [NotNull]
  TDataNode CreateNode(Key16 designRegionKey);

  /// <summary>
  /// Removes the specified node.
  /// </summary>
  /// <param name="node">The node.</param>
  void RemoveNode([NotNull] TDataNode node);

  /// <summary>
  /// Removes the node.
  /// </summary>
  void RemoveNode([NotNull] TNodeViewModel node);

  /// <summary>
  /// Removes the node.
  /// </summary>
  /// <param name="singlePattern">The single pattern.</param>
  void RemoveNode([NotNull] ISinglePatternData singlePattern);

  /// <summary>
  /// Removes the node.
  /// </summary>
  /// <param name="singlePatternDataViewModel">The single pattern.</param>
  void RemoveNode([NotNull] ISinglePatternDataViewModel singlePatternDataViewModel);

  /// <summary>
  /// Removes the node.
  /// </summary>
  void RemoveNode(Key16 designRegionKey);
}
