/*
 * Immutable message for the event aggregator that carries a single pattern key and a
 * SintralDataChangeKind, both set once in the constructor and exposed read-only.
 */
using Phx.Components.Data;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData
{
  public sealed class KnitProgramChangedMessage : IEventAggregatorMessage
  {
    public KnitProgramChangedMessage(Key16 singlePatternKey, SintralDataChangeKind sintralDataChangeKind)
    {
      this.SinglePatternKey = singlePatternKey;
      this.SintralDataChangeKind = sintralDataChangeKind;
    }

    public SintralDataChangeKind SintralDataChangeKind { get; }

    public Key16 SinglePatternKey { get; }
  }
}
