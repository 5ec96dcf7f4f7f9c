/*
 * Tests WeakEvent, which holds handlers without keeping their targets alive, and UiWeakEvent,
 * which calls each handler through the SynchronizationContext that was current when the handler
 * was added. Listeners record the event args they receive. A static counter catches any call to a
 * listener that should already have been collected.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Phx.Components.Infrastructure;
using Xunit;

namespace Phx.Tests.Foundation
{
  public class WeakEventTests
  {
    private sealed class Listener
    {
      public readonly List<object> Received = new List<object>();

      public void OnEvent(object sender, EventArgs e) => Received.Add(e);
    }

    /// <summary>
    /// Static, so it can be read after its listener is gone. It is reset just before the event
    /// fires.
    /// </summary>
    private static int collectedCalls;

    private sealed class CountingListener
    {
      public void OnEvent(object sender, EventArgs e) => collectedCalls++;
    }

    /// <summary>
    /// Kept from being inlined so that the listener's only strong reference ends with this call and
    /// the GC can collect it. Only a WeakReference to it is returned.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static WeakReference SubscribeAndForget(WeakEvent weakEvent)
    {
      CountingListener listener = new CountingListener();
      weakEvent.Add(new EventHandler(listener.OnEvent));
      return new WeakReference(listener);
    }

    [Fact]
    public void FireEvent_LetsGoOfListenersNobodyElseHolds()
    {
      WeakEvent weakEvent = new WeakEvent("test");
      Listener kept = new Listener();
      weakEvent.Add(new EventHandler(kept.OnEvent));
      WeakReference forgotten = SubscribeAndForget(weakEvent);

      // Collect, run finalizers, then collect again, so the unreferenced listener is gone before
      // the event fires.
      GC.Collect();
      GC.WaitForPendingFinalizers();
      GC.Collect();
      collectedCalls = 0;
      weakEvent.FireEvent(this, EventArgs.Empty);

      Assert.False(forgotten.IsAlive);
      Assert.Equal(0, collectedCalls);
      Assert.Single(kept.Received);
      // After firing, Count is 1: the entry of the collected listener is gone and only the kept
      // one remains.
      Assert.Equal(1, weakEvent.Count);
    }

    [Fact]
    public void AddRemoveClear_DecideWhoIsCalled()
    {
      WeakEvent weakEvent = new WeakEvent();
      Listener first = new Listener();
      Listener second = new Listener();
      // A typed EventHandler<EventArgs> is accepted by Add as well.
      EventHandler<EventArgs> typed = second.OnEvent;
      weakEvent.Add(new EventHandler(first.OnEvent));
      weakEvent.Add(typed);
      EventArgs args = new EventArgs();

      weakEvent.FireEvent(this, args);
      // Remove is given a new delegate for the same target and method, and it still removes
      // first's entry, so the second fire reaches only second. Clear then empties the list, so the
      // third fire reaches nobody.
      weakEvent.Remove(new EventHandler(first.OnEvent));
      weakEvent.FireEvent(this, args);
      weakEvent.Clear();
      weakEvent.FireEvent(this, args);

      Assert.Single(first.Received);
      Assert.Equal(2, second.Received.Count);
      // The same args object is passed through to the handler.
      Assert.Same(args, second.Received[0]);
    }

    /// <summary>
    /// Counts Send calls and runs the callback at once on the calling thread. This lets the test
    /// see which deliveries went through the context.
    /// </summary>
    private sealed class RecordingContext : SynchronizationContext
    {
      public int Sends;

      public override void Send(SendOrPostCallback d, object state)
      {
        Sends++;
        d(state);
      }
    }

    [Fact]
    public void UiWeakEvent_CallsEachListenerThroughTheContextItSubscribedOn()
    {
      UiWeakEvent uiWeakEvent = new UiWeakEvent("ui");
      Listener onUi = new Listener();
      Listener elsewhere = new Listener();
      RecordingContext ui = new RecordingContext();
      SynchronizationContext before = SynchronizationContext.Current;
      try
      {
        SynchronizationContext.SetSynchronizationContext(ui);
        uiWeakEvent.Add(new EventHandler(onUi.OnEvent));
        // The second listener is added with no context current.
        SynchronizationContext.SetSynchronizationContext(null);
        uiWeakEvent.Add(new EventHandler(elsewhere.OnEvent));

        uiWeakEvent.FireEvent(this, EventArgs.Empty);
        // Fired with no context current, only onUi's call goes through its context's Send.
        Assert.Equal(1, ui.Sends);

        // Fired on the listener's own context it is called directly.
        SynchronizationContext.SetSynchronizationContext(ui);
        uiWeakEvent.FireEvent(this, EventArgs.Empty);
        Assert.Equal(1, ui.Sends);
      }
      finally
      {
        SynchronizationContext.SetSynchronizationContext(before);
      }

      Assert.Equal(2, onUi.Received.Count);
      Assert.Equal(2, elsewhere.Received.Count);
    }
  }
}
