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
  }
}
