namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a racking correction table item, valued 0 to 12; VciIndex is the last, at
  /// 12.
  /// </summary>
  public enum TableItemRefRackingCorrectionProperties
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
    VciIndex,
  }
}
