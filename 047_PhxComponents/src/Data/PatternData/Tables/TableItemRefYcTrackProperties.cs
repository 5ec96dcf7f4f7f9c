namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a Yc track table item: track, tandem change, entry type, SEN2 to SEN4 split
  /// positions and side allocation locks.
  /// </summary>
  public enum TableItemRefYcTrackProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    Track,
    ChangedTrackForTandemRight,
    YcTrackEntryType,
    TrackSplitPositionSen2,
    TrackSplitPositionSen3,
    TrackSplitPositionSen4,
    LeftSideForAllocationLocked,
    RightSideForAllocationLocked,
  }
}
