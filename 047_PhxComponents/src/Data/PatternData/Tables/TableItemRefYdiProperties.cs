namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a Ydi table item, valued 0 to 12; YdiIndex is the last, at 12.
  /// </summary>
  public enum TableItemRefYdiProperties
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
    YdiIndex,
  }
}
