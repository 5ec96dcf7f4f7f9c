/*
 * Joins the non-generic parameter item contract with a node provider typed to TNode and adds no
 * members of its own.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefParameterBase<TNode> : ITableItemRefParameterBase, ITableItemRefNodesProviderBase<TNode>
  where TNode : ITableItemRefNodeBase {
}
