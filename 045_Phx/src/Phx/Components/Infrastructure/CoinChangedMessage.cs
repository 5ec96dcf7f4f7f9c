using System;

namespace Phx.Components.Infrastructure {

  /// <summary>
  /// Is published when the coin has been changed
  /// </summary>
  [Obsolete("Will be removed soon")]
  public sealed class CoinChangedMessage : IEventAggregatorMessage {

    /// <summary>
    /// Initializes a new instance of the <see cref="CoinChangedMessage" /> class.
    /// </summary>
    /// <param name="newValue">The new coin value.</param>
    public CoinChangedMessage(int newValue) {
      // The value is fixed when the message is built, because the property has no setter, so every
      // subscriber sees the same number.
      Value = newValue;
    }

    /// <summary>
    /// New coin value
    /// </summary>
    public int Value {
      get;
    }
  }

}
