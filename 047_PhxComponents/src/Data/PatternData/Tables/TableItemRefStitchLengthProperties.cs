namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a stitch length table item; NpIndex is 12, then the stitch length group key
  /// at 13.
  /// </summary>
  public enum TableItemRefStitchLengthProperties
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
    NpIndex,
    TableItemStitchLengthGroupKey,
  }
}
