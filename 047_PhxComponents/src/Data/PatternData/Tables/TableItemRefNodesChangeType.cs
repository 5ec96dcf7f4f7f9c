namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Kinds of change to a node collection: Added is 0, Removed is 1.
  /// </summary>
  public enum TableItemRefNodesChangeType
  {
    Added,
    Removed,
  }
}
