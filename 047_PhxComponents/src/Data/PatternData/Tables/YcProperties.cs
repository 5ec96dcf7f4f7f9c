namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Yarn carrier flags and the yarn type.
  /// </summary>
  public enum YcProperties
  {
    IsFromSintralFunction,
    IsUsedByDesignColor,
    YcColorStateFixed,
    YarnType,
    /// <summary>The carrier's number changed: the yarn carrier definition recounts magazine use (nothing raises it here).</summary>
    YarnCarrierNumber,
    /// <summary>The carrier's colour changed: the yarn carrier definition recounts magazine use (nothing raises it here).</summary>
    YcColor
  }
}
