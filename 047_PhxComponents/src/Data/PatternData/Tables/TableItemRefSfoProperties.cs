namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Like the Sfo init list, but TableFournisseurIndexKey at 11 moves FournisseurGroup to 12 and
  /// IsUsed to 13.
  /// </summary>
  public enum TableItemRefSfoProperties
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
    TableFournisseurIndexKey,
    FournisseurGroup,
    IsUsed,
  }
}
