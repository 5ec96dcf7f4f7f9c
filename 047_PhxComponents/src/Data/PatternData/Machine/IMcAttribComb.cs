namespace Phx.Components.Data.PatternData.Machine;

/// <summary>
/// Comb attribute; IsEnabled is chosen on top of the IsAvailable hardware.
/// </summary>
public interface IMcAttribComb : IDataContractRef
{
  /// <summary>
  /// Is raised when one of the member properties has changed
  /// </summary>
  event EventHandler<EventArgs<CombProperties>> DataChanged;
  bool IsAvailable { get; }
  /// <summary>
  /// Set or gets the attributes availability
  /// </summary>
  bool IsEnabled { get; set; }
  CombType TypeId { get; }
  bool Check { get; }
  void CopyTo(IMcAttribComb destination);

}

public enum CombProperties
{
  HasClientData,
  IsEnabled
}

/// <summary>
/// CombNot (0) stands for no comb.
/// </summary>
public enum CombType
{
  CombNot = 0,
  CombBaseClass = 1,
  CombCompactClass = 2,
  CombTopClass = 3,
  CombSpecialClass = 4,
  CombTCS = 5,
  CombPseudoForBeltTakeDown = 6,
  CombForBeltTakeDown = 7
}
