using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// An event whose handlers are held through weak references: subscribing does not keep the
    /// subscriber alive. A handler whose target has been collected is dropped on the next
    /// <see cref="FireEvent"/>. Handlers of static methods have no target and are held as they are.
    /// </summary>
    [DebuggerDisplay("WeakEvent {name}, {Count} handlers")]
    public class WeakEvent : IEnumerable<Delegate>
    {
        [DebuggerDisplay("target {target}, method {method}")]
        private sealed class Link
        {
            public WeakReference target;
            public MethodInfo method;
            public Type delegateType;
            public object state;
        }

        private readonly string name;
        private readonly List<Link> listeners = new List<Link>();

        /// <summary>
        /// Initializes a new instance of the <see cref="WeakEvent"/> class.
        /// </summary>
        public WeakEvent()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WeakEvent"/> class with a name that is
        /// shown when debugging.
        /// </summary>
        /// <param name="name">The name of the event.</param>
        public WeakEvent(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Gets the number of handlers whose target is still alive.
        /// </summary>
        public int Count
        {
            get
            {
                lock (listeners)
                {
                    return listeners.Count(link => link.target == null || link.target.IsAlive);
                }
            }
        }

        /// <summary>
        /// Adds a handler. Each delegate of a multicast delegate is added on its own.
        /// </summary>
        /// <param name="handler">The handler; null is ignored.</param>
        public void Add(Delegate handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (listeners)
            {
                foreach (Delegate single in handler.GetInvocationList())
                {
                    listeners.Add(new Link
                    {
                        target = single.Target == null ? null : new WeakReference(single.Target),
                        method = single.Method,
                        delegateType = single.GetType(),
                        state = CaptureState()
                    });
                }
            }
        }

        /// <summary>
        /// Removes a handler that was added before (the last one added with the same target and
        /// method). Handlers of collected targets are dropped on the way.
        /// </summary>
        /// <param name="handler">The handler; null is ignored.</param>
        public void Remove(Delegate handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (listeners)
            {
                listeners.RemoveAll(link => link.target != null && !link.target.IsAlive);
                foreach (Delegate single in handler.GetInvocationList())
                {
                    int index = listeners.FindLastIndex(link => link.method == single.Method && ReferenceEquals(link.target?.Target, single.Target));
                    if (index >= 0)
                    {
                        listeners.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// Removes all handlers.
        /// </summary>
        public void Clear()
        {
            lock (listeners)
            {
                listeners.Clear();
            }
        }

        /// <summary>
        /// Calls the handlers with the sender and the event arguments passed as one array
        /// (sender, e), the form several table and shape data classes use.
        /// </summary>
        public void FireEvent(object[] args) => FireEvent(args[0], args[1]);

        /// <summary>
        /// Calls every handler whose target is alive with the sender and the event arguments, in
        /// the order they were added; handlers of collected targets are dropped. The handlers are
        /// called outside the lock, so a handler may add or remove handlers.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        public void FireEvent(object sender, object e)
        {
            List<(Link link, object target)> alive = new List<(Link, object)>();
            lock (listeners)
            {
                listeners.RemoveAll(link => link.target != null && !link.target.IsAlive);
                foreach (Link link in listeners)
                {
                    object target = link.target?.Target;
                    if (link.target == null || target != null)
                    {
                        alive.Add((link, target));
                    }
                }
            }

            foreach ((Link link, object target) in alive)
            {
                Invoke(link.state, () => Call(link, target, sender, e));
            }
        }

        /// <summary>
        /// Returns the handlers whose target is alive.
        /// </summary>
        public IEnumerator<Delegate> GetEnumerator()
        {
            List<Delegate> handlers = new List<Delegate>();
            lock (listeners)
            {
                foreach (Link link in listeners)
                {
                    object target = link.target?.Target;
                    if (link.target == null || target != null)
                    {
                        handlers.Add(Delegate.CreateDelegate(link.delegateType, target, link.method));
                    }
                }
            }

            return handlers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <inheritdoc />
        public override string ToString() => name ?? base.ToString();

        /// <summary>
        /// Gets what a handler needs to be called later; stored with the handler when it is added.
        /// </summary>
        protected virtual object CaptureState() => null;

        /// <summary>
        /// Calls one handler; <paramref name="state"/> is what <see cref="CaptureState"/> gave when
        /// it was added.
        /// </summary>
        protected virtual void Invoke(object state, Action call) => call();

        private static void Call(Link link, object target, object sender, object e)
        {
            try
            {
                link.method.Invoke(target, new[] { sender, e });
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                // The handler's own exception goes to the caller, not the reflection wrapper.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }
}
