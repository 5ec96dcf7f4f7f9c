namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a second stitch length table item, valued 0 to 12; NpsIndex is the last, at
  /// 12.
  /// </summary>
  public enum TableItemRefStitchLengthSecondProperties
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
    NpsIndex
  }
}
