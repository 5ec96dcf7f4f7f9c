namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Yarn feeding directions, valued 1 to 4; the default value 0 names no member.
  /// </summary>
  public enum YarnFeedingDirection
  {
    FromLeft = 1,
    FromRight = 2,
    FromTopLeft = 3,
    FromTopRight = 4,
  }
}
