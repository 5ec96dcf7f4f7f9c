namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a Ypi table item; it has no ItemType member, so YpiIndex is 11.
  /// </summary>
  public enum TableItemRefYpiProperties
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
    YpiIndex,
  }
}
