using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine;

/// <summary>
/// Gauge selection: GaugeId and NeedleHookGaugeId choose the entries, while the remaining values
/// are derived from that choice.
/// </summary>
public interface IMcAttribGauges : IDataContractRef
{
  /// <summary>
  /// Is raised when one of the member properties has changed
  /// </summary>
  event EventHandler<EventArgs<GaugeProperties>> DataChanged;

  byte GaugeId { get; set; }
  int NeedleHookGaugeId { get; set; }
  int NeedleCount { get; }
  double Density { get; }
  string Gauge { get; }
  string Hook { get; }
  /// <summary>
  /// Gets the maximum gauge resolution in needles per inch, what means the gauge of the needle bed width
  /// </summary>
  double NPResolution { get; }
  IReadOnlyList<IMcAttribGaugesItem> GaugesList { get; }
  IReadOnlyList<IMcAttribGaugesDensityItem> GaugeDensityList { get; }
  IEnumerable<int> PossibleGaugeIds { get; }
  /// <summary>
  /// With no argument, gives the hook IDs for the current gauge.
  /// </summary>
  IReadOnlyList<int> NeedleHookGaugeIds();
  IReadOnlyList<int> NeedleHookGaugeIds(int gaugeId);
  void CopyTo(IMcAttribGauges destination);
}

public enum GaugeProperties
{
  HasClientData,
  /// <summary>The gauge ID has changed</summary>
  GaugeId,
  /// <summary>The needle hook gauge ID has changed</summary>
  NeedleHookGaugeId
}

/// <summary>
/// Gauge entry of one machine type, with needle counts.
/// </summary>
public interface IMcAttribGaugesItem
{
  int DalranixMachineId { get; set; }
  int MachineGaugeId { get; set; }
  int GaugeId { get; set; }
  int NeedleCount { get; set; }
  int NeedleCountABLeft { get; set; }
  void CopyTo(IMcAttribGaugesItem destination);
}

/// <summary>
/// Gauge density entry; SortOrderId sets the display order.
/// </summary>
public interface IMcAttribGaugesDensityItem
{
  int GaugeId { get; set; }
  string Gauge { get; set; }
  double NeedleDensity { get; set; }
  int SortOrderId { get; set; }
  void CopyTo(IMcAttribGaugesDensityItem destination);
}

public interface IMcAttribGaugesNeedleHookItem
{
  /// <summary>
  /// Defines the unique ID of the gauges for that, the needle hook is allowed. see <see cref="IMcAttribGaugesItem.MachineGaugeId"/>
  /// </summary>
  int NeedleHookGaugeId { get; set; }

  /// <summary>
  /// The unique machine gauge ID.
  /// For a correct one, use <see cref="IMcAttribGaugesItem.MachineGaugeId"/>
  /// </summary>
  int MachineGaugeId { get; set; }
  /// <summary>
  /// Plain gauge ID, kept apart from MachineGaugeId.
  /// </summary>
  int GaugeId { get; set; }

  /// <summary>
  /// The maximum stitchlength in millimeters for this needle type and specified machine gauge.
  /// </summary>
  string StitchLength { get; set; }

  void CopyTo(IMcAttribGaugesNeedleHookItem destination);
}
