namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a presser foot correction table item, valued 0 to 12; EsciIndex is the last,
  /// at 12.
  /// </summary>
  public enum TableItemRefPresserFootCorrectionProperties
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
    EsciIndex,
  }
}
