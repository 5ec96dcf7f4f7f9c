namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a yarn to color assignment item, valued 0 to 7.
  /// </summary>
  public enum TableItemRefYarnToColorAssignmentProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    YarnKey,
    ThreadCount,
    Id,
    YarnReferenceKey,
    Description,
  }
}
