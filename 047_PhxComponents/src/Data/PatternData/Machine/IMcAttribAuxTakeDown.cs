namespace Phx.Components.Data.PatternData.Machine;

/// <summary>
/// Auxiliary take-down attribute; IsEnabled can be switched only on top of what the machine offers.
/// </summary>
public interface IMcAttribAuxTakeDown : IDataContractRef
{
  /// <summary>
  /// Is raised when one of the member properties has changed
  /// </summary>
  event EventHandler<EventArgs<AuxTakeDownProperties>> DataChanged;
  AuxTakeDownType TypeId { get; }
  /// <summary>
  /// Set or gets the attributes availability
  /// </summary>
  bool IsEnabled { get; set; }
  bool HasTakeDownPressureOption { get; }
  void CopyTo(IMcAttribAuxTakeDown destination);

  bool CompareClientDalranix();
}

/// <summary>
/// Property reported by DataChanged.
/// </summary>
public enum AuxTakeDownProperties
{
  HasClientData,
  IsEnabled
}

public enum AuxTakeDownType
{
  id0 = 0,
  id1 = 1,
  id2 = 2,
  id3 = 3
}
