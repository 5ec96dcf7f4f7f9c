/*
 * Adds a typed node collection to a table item. Nodes are read through Nodes, created from a
 * single pattern or its key, then added or removed. Collection changes are reported through
 * NodesCollectionChanged with a change type and the affected node.
 */
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefNodesProviderBase<TItem> : ITableItemRefNodesProviderBase, ITableItemRefBase where TItem : ITableItemRefNodeBase {
  event EventHandler<EventArgs<TableItemRefNodesChangeType, TItem>>? NodesCollectionChanged;

  IEnumerable<TItem> Nodes { get; }
  
  /// <summary>
  /// These members are marked [ThreadSafe]. CreateNode only returns a node; adding it to the
  /// collection is a separate call to AddNode.
  /// </summary>
  [ThreadSafe]
  TItem CreateNode(Key16 singlePatternKey);
  [ThreadSafe]
  TItem CreateNode(ISinglePatternData singlePattern);

  [ThreadSafe]
  void AddNode(TItem node);
  [ThreadSafe]
  void RemoveNode(TItem node);
}
