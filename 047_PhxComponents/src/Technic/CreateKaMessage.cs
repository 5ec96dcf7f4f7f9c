/*
 * Message for the event aggregator that carries a module arrangement and a creation result, both
 * publicly settable.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
    public sealed class CreateKAMessage : IEventAggregatorMessage
    {

        public IModuleArrangementData KA { get; set; }

        public CreateKAResult Result { get; set; }
    }
}
