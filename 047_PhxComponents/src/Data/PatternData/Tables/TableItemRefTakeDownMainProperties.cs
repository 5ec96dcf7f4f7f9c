namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a main take-down table item, valued 0 to 12; WMFIndex is the last, at 12.
  /// </summary>
  public enum TableItemRefTakeDownMainProperties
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
    WMFIndex,
  }
}
