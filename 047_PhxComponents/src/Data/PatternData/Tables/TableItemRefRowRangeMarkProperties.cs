namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a row range mark table item, valued 0 to 6.
  /// </summary>
  public enum TableItemRefRowRangeMarkProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    Description,
    ItemType,
    IsEmptyItemPossible,
  }
}
