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
    YarnType
  }
}
