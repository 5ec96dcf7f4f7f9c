namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of an auxiliary take-down table item, valued 0 to 12; WPFIndex is the last, at
  /// 12.
  /// </summary>
  public enum TableItemRefTakeDownAuxiliaryProperties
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
    WPFIndex,
  }
}
