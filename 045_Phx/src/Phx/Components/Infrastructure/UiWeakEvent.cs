using System;
using System.Threading;

namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// A <see cref="WeakEvent"/> for listeners on the user interface: each handler is called on the
    /// thread it was added on (through the <see cref="SynchronizationContext"/> current when it was
    /// added, which is the dispatcher's for a view or view model), and directly when there was none
    /// or the event is fired on that thread already.
    /// </summary>
    public class UiWeakEvent : WeakEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UiWeakEvent"/> class.
        /// </summary>
        public UiWeakEvent()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UiWeakEvent"/> class with a name that is
        /// shown when debugging.
        /// </summary>
        /// <param name="name">The name of the event.</param>
        public UiWeakEvent(string name)
            : base(name)
        {
        }

        /// <inheritdoc />
        protected override object CaptureState() => SynchronizationContext.Current;

        /// <inheritdoc />
        protected override void Invoke(object state, Action call)
        {
            if (state is SynchronizationContext context && !ReferenceEquals(context, SynchronizationContext.Current))
            {
                context.Send(_ => call(), null);
            }
            else
            {
                call();
            }
        }
    }
}
