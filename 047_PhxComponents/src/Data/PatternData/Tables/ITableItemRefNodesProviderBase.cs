/*
 * Lets callers that lack the node type remove nodes by single pattern or by its key. It also lets
 * them pass an array of existing single patterns to RemoveInvalidNodes.
 */
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefNodesProviderBase : ITableItemRefBase {
  [ThreadSafe]
  void RemoveNode(ISinglePatternData singlePattern);
  [ThreadSafe]
  void RemoveNode(Key16 singlePatternKey);
  [ThreadSafe]
  void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns);
}
