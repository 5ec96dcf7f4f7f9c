namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Determines how a track is allocated/determined by yarn carrier
  /// </summary>
  public enum YcTrackEntryType
  {
    /// <summary>
    /// Yc uses track lookup?
    /// </summary>
    TrackLookup,

    /// <summary>
    /// Yc uses track lookup based on yc base position
    /// </summary>
    BasePositionLookup,

    /// <summary>
    /// Yc uses track allocation lock
    /// </summary>
    TrackAllocationLock,
    /// <summary>
    /// The row keeps a track's base positions of Sen2 to Sen4 (TrackSplitPosition...) where the
    /// yarn carrier definition moved them away from Sen1's; it is removed again when none is left
    /// </summary>
    BasisTandemPosition,
  }
}
