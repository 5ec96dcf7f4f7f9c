/*
 * Per-type message handler; being contravariant, a base-type handler also serves where
 * derived-type handlers are expected.
 */
using JetBrains.Annotations;

namespace Phx.Components.Infrastructure
{
    public interface IEventAggregatorConsumer<in TMessage> where TMessage : IEventAggregatorMessage
    {
        /// <summary>
        /// handle a message
        /// </summary>
        void Handle(TMessage message);
    }
}
