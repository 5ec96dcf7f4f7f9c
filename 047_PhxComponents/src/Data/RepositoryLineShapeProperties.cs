/*
 * Numbers the properties of a line shape repository item consecutively from ItemId 0, so each
 * member's value is its position.
 */
namespace Phx.Components.Data
{
  public enum RepositoryLineShapeProperties
  {
    ItemId = 0,
    ParentId, 
    RecycleSourceId, 
    RepositoryType, 
    IsReadOnly, 
    IsHiddenCps, 
    IsHiddenCpsDesign,
    IsHiddenCpsLite,
    SortDescription,
    Name,
    ShareFilePath,
    Description,
    Thumbnail,
    DateLastModify,
    DateCreated,
    Author,
    Processor,
    AppVersion,
    /// <summary>
    /// FileSchema closes the sequence at 18.
    /// </summary>
    FileSchema,
  }
}
