namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a stitch length group table item; it has no ItemType, so NpgkIndex is 11.
  /// </summary>
  public enum TableItemRefStitchLengthGroupProperties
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
    NpgkIndex,
  }
}
