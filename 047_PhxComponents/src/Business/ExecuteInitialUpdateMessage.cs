using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business
{
    /// <summary>
    /// Asks for the first update of a single pattern's expanded state; the ExpandedStateUpdater
    /// publishes it and, while it listens, queues the pattern on receipt.
    /// </summary>
    internal sealed class ExecuteInitialUpdateMessage : IEventAggregatorMessage
    {
        internal ExecuteInitialUpdateMessage(ISinglePatternData singlePattern)
        {
            SinglePattern = singlePattern;
        }

        public ISinglePatternData SinglePattern { get; }
    }
}
