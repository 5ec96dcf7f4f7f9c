/*
 * Gathers evidence message outputs published on the event aggregator into a first-in, first-out
 * queue and tells listeners whenever that queue changes. Each published message goes through
 * ThreadingHelper.SyncToUiThread before AddOutputMessage enqueues it and fires the change event.
 * ClearMessages empties the queue and fires the same event. Readers get an array snapshot, so
 * later adds or clears do not change a collection already handed out.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Phx.Components.Data;
    using Phx.Components.Infrastructure;
    using Phx.Components.PatternEngine.Checking;

    /// <inheritdoc />
    internal class OutputMessageService : IOutputMessageService, IEventAggregatorConsumer<EvidenceMessageOutput>
    {
        /// <summary>
        /// Contains the evidence message outputs.
        /// </summary>
        private readonly Queue<EvidenceMessageOutput> evidenceMessageOutputs = new Queue<EvidenceMessageOutput>();

        /// <summary>
        /// Contains the evidence message output queue.
        /// </summary>
        public Queue<EvidenceMessageOutput> EvidenceMessageOutputQueue { get; } = new Queue<EvidenceMessageOutput>();

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputMessageService"/> class.
        /// </summary>
        public OutputMessageService()
        {
            // Subscribing in the constructor means each instance receives EvidenceMessageOutput
            // messages as soon as it exists.
            EventAggregator.Subscribe(this);
        }

        /// <inheritdoc />
        void IEventAggregatorConsumer<EvidenceMessageOutput>.Handle(EvidenceMessageOutput message)
        {
            // Messages are added through ThreadingHelper.SyncToUiThread rather than directly on
            // the publishing thread.
            ThreadingHelper.SyncToUiThread(() =>
            {
                this.AddOutputMessage(message);
            });
        }

        /// <inheritdoc />
        public void ClearMessages()
        {
            this.evidenceMessageOutputs.Clear();
            // The event fires even when the queue was already empty.
            this.outputMessagesChangedWeakEvent.FireEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Contains the output messages changed weak event.
        /// </summary>
        private readonly WeakEvent outputMessagesChangedWeakEvent = new WeakEvent();

        /// <inheritdoc />
        public event EventHandler OutputMessagesChanged
        {
            add
            {
                this.outputMessagesChangedWeakEvent.Add(value);
            }
            remove
            {
                this.outputMessagesChangedWeakEvent.Remove(value);
            }
        }

        /// <inheritdoc />
        public IReadOnlyCollection<EvidenceMessageOutput> EvidenceMessageOutputs => new ReadOnlyCollection<EvidenceMessageOutput>(this.evidenceMessageOutputs.ToArray());

        /// <inheritdoc />
        public void AddOutputMessage(EvidenceMessageOutput message)
        {
            this.evidenceMessageOutputs.Enqueue(message);
            // Listeners get EventArgs.Empty and must read EvidenceMessageOutputs again; the new
            // message is last in that snapshot.
            this.outputMessagesChangedWeakEvent.FireEvent(this, EventArgs.Empty);
        }
    }
}
