namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a Yc report row: carrier, color and yarn keys, direction, feed wheel, FKE
  /// and brake settings, bypass and comment.
  /// </summary>
  public enum TableItemRefYcReportProperties
  {
    Key,
    YarnCarrierKey,
    YarnColorKey,
    YarnKey,
    Direction,
    FeedWheelFirstName,
    FKENumber,
    FKEBrake,
    FKEBackStrength,
    FeedWheelSecondName,
    BrakeValue,
    BrakeBackWay,
    BrakeBackStrength,
    ByPass,
    Comment,
  }
}
