namespace Phx.Components.Data.PatternData.Machine;

/// <summary>
/// Needle bed limits, read only: count, width, racking maxima and holding-down sinker options.
/// </summary>
public interface IMcAttribNeedleBed : IDataContract
{
  int Count { get; }
  double Width { get; }
  bool IsAdditionalBedDivisible { get; }
  bool IsHoldingDownSinkerAvailable { get; }
  bool IsHoldingDownSinkerToControl { get; }
  /// <summary>
  /// True if a needle bed activation with a vector is allowed
  /// </summary>
  bool IsHoldingDownSinkerToControlWithVector { get; }
  /// <summary>
  /// Numeric type code taken from the machine data as it stands.
  /// </summary>
  int PscType { get; }
  double MaxRackFront { get; }
  double MaxRackRear { get; }
  double MaxRackAdditionalBedFront { get; }
  double MaxRackAdditionalBedRear { get; }
  /// <summary>
  /// Defines the type of the middle rack activation
  /// </summary>
  int SysMiddleRackingType { get; }
  /// <summary>
  /// Smallest distance allowed for middle racking.
  /// </summary>
  double SysMiddleRackingMinDistance { get; }
  bool HasRRTransferRacking { get; }
  void CopyTo(IMcAttribNeedleBed destination);
}
