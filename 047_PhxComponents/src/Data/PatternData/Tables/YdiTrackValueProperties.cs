namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Per-track Ydi values: the left position is 0, the right position is 1.
  /// </summary>
  public enum YdiTrackValueProperties
  {
    PositionLeft,
    PositionRight,
  }
}
