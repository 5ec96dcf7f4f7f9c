namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a reclaiming table item, valued 0 to 12; PnpIndex is the last, at 12.
  /// </summary>
  public enum TableItemRefReclaimingProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    IsFavorite,
    IsFirmware,
    IsOverwritable,
    IsInSetup,
    IsUsedInSintralFunction,
    SortIndex,
    MatchingName,
    ItemType,
    PnpIndex,
  }
}
