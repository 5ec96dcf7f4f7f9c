/*
 * Numbers yarn type item properties with the same names and values as the yarn texture enum.
 */
namespace Phx.Components.Data
{
  public enum RepositoryYarnTypeProperties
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
    Composition,
    Thumbnail,
    DateLastModify,
    DateCreated,
    Author,
    Processor,
    AppVersion,
    IsValid,
    Variant,
    /// <summary>
    /// Color closes the sequence at 21.
    /// </summary>
    Color,
  }
}
