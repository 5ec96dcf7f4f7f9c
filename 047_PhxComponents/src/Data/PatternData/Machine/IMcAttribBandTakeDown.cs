namespace Phx.Components.Data.PatternData.Machine;

/// <summary>
/// Band take-down attribute; IsAvailable is fixed by the machine, while IsEnabled is the user's
/// choice.
/// </summary>
public interface IMcAttribBandTakeDown : IDataContractRef
{
  /// <summary>
  /// Is raised when one of the member properties has changed
  /// </summary>
  event EventHandler<EventArgs<BandTakeDownProperties>> DataChanged;
  int TypeId { get; }
  bool IsAvailable { get; }
  /// <summary>
  /// Set or gets the attributes availability
  /// </summary>
  bool IsEnabled { get; set; }
  void CopyTo(IMcAttribBandTakeDown destination);
}

public enum BandTakeDownProperties
{
  HasClientData,
  IsEnabled
}
