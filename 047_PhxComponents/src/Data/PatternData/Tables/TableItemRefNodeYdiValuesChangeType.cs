namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Kinds of change to Ydi node values: Added is 0, Removed is 1.
  /// </summary>
  public enum TableItemRefNodeYdiValuesChangeType
  {
    Added,
    Removed,
  }
}
