using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Xunit;

namespace Phx.Tests.VmControls
{
  public class WeakEventValueTests
  {
    private sealed class Listener
    {
      public readonly List<int> Received = new List<int>();

      public void OnValue(object sender, int value) => Received.Add(value);
    }

    // The VM controls' events are EventHandler<T> of a value (the colour selection fires the
    // chosen colour item, the grid options a colour, the row range marks a key): the weak event
    // hands that value over as it is.
    [Fact]
    public void FireEvent_HandsAValueToTypedHandlers()
    {
      WeakEvent weakEvent = new WeakEvent("ColorSelected");
      Listener listener = new Listener();
      weakEvent.Add(new EventHandler<int>(listener.OnValue));

      weakEvent.FireEvent(this, 7);

      Assert.Equal(new[] { 7 }, listener.Received);
    }
  }
}
