namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Two display flags of the main take-down table reference, for WMF and WBF data.
  /// </summary>
  public enum TableRefTakeDownMainProperties
  {
    IsShowWMFData,
    IsShowWBFData,
  }
}
