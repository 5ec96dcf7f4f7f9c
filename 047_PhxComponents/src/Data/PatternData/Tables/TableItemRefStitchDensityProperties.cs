namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a stitch density table item: rows and needles, plus after-knit checking
  /// counterparts.
  /// </summary>
  public enum TableItemRefStitchDensityProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    Rows,
    Needles,
    RowsAfterKnitForChecking,
    NeedlesAfterKnitForChecking,
    ItemColor,
    Description,
  }
}
