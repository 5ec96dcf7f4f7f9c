namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Two kinds, WM as 0 and WMN as 1, marked with the M1PlusImport attribute.
  /// </summary>
  [M1PlusImport]
  public enum WMNType
  {
    WM,
    WMN
  }
}
