/*
 * Numbers yarn texture item properties from ItemId 0 to Color 21, with no FileSchema member.
 */
namespace Phx.Components.Data
{
  public enum RepositoryYarnTextureProperties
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
    /// <summary>
    /// Composition is 12, directly after Description.
    /// </summary>
    Composition,
    Thumbnail,
    DateLastModify,
    DateCreated,
    Author,
    Processor,
    AppVersion,
    IsValid,
    Variant,
    Color,
  }
}
