namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a Yci table item, valued 0 to 12; YciIndex is the last, at 12.
  /// </summary>
  public enum TableItemRefYciProperties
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
    YciIndex,
  }
}
