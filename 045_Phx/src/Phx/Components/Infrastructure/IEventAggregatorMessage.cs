using System;

namespace Phx.Components.Infrastructure {

  /// <summary>
  /// Base class of all messages published by the event aggregator
  /// </summary>
  public class IEventAggregatorMessage : EventArgs {
  }

}
