namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of an Sfo init table item; FournisseurGroup is 11 and IsUsed is 12.
  /// </summary>
  public enum TableItemRefSfoInitProperties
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
    FournisseurGroup,
    IsUsed,
  }
}
