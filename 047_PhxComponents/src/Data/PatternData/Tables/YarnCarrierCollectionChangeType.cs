namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Changes to a yarn carrier collection: Added is 0, Removed is 1, Exchanged is 2.
  /// </summary>
  public enum YarnCarrierCollectionChangeType
  {
    Added,
    Removed,
    Exchanged
  }
}
