namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a Ycli table item, valued 0 to 12; YcliIndex is the last, at 12.
  /// </summary>
  public enum TableItemRefYcliProperties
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
    YcliIndex,
  }
}
