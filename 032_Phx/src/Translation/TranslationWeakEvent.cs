/*
 * Keeps event subscribers as a weak reference to the handler's target plus its method, so
 * subscribing does not keep an object alive. Force calls each live target's method by reflection
 * and prunes entries whose target has been collected; one lock guards adding, removing and
 * raising.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Phx.Translation;

internal sealed class TranslationWeakEvent
{
    [DebuggerDisplay("target {target.Target}")]
    private struct Link
    {
        public WeakReference<object> target;
        public MethodInfo method;
    }

    private readonly LinkedList<Link> listeners = new LinkedList<Link>();

    public void Add(EventHandler value)
    {
        lock (listeners)
        {
            listeners.AddLast(new Link
            {
                target = new WeakReference<object>(value.Target),
                method = value.Method
            });
        }
    }

    public void Remove(EventHandler value)
    {
        lock (listeners)
        {
            // Only the first match is removed; the break is required because changing the list
            // ends the enumeration with an exception.
            foreach (Link link in listeners)
            {
                if (link.target.TryGetTarget(out object target))
                {
                    if (ReferenceEquals(target, value.Target) && link.method == value.Method)
                    {
                        listeners.Remove(link);
                        break;
                    }
                }
            }
        }
    }

    public void Force(params object[] parameters)
    {
        lock (listeners)
        {
            // Iterates a copy so dead entries can be removed mid-loop; a throwing handler surfaces
            // as TargetInvocationException and the remaining listeners are skipped.
            foreach (Link link in listeners.ToList())
            {
                if (link.target.TryGetTarget(out object target))
                {
                    link.method.Invoke(target, parameters);
                }
                else
                {
                    listeners.Remove(link);
                }
            }
        }
    }
}
