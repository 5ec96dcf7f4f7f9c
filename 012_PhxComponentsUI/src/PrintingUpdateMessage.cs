/*
 * Data-free event aggregator message; only its type carries meaning.
 */
using Phx.Components.Infrastructure;

namespace Phx.Components.UI;

public sealed class PrintingUpdateMessage : IEventAggregatorMessage;
