namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Ydi item kinds: Yd is 1, Index is 2; the default value 0 names no member.
  /// </summary>
  public enum TableItemYdiType
  {
    Yd = 1,
    Index = 2,
  }
}
