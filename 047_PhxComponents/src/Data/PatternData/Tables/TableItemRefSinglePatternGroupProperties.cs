namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a single pattern group table item, valued 0 to 4.
  /// </summary>
  public enum TableItemRefSinglePatternGroupProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    Name,
    SortIndex,
  }
}
