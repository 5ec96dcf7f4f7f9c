/*
 * Numbers module arrangement element properties consecutively from ItemId 0 to FabricType 24,
 * stored as int.
 */
namespace Phx.Components.Data
{
  /// <summary>
  /// Module arrangement element properties
  /// </summary>
  public enum RepositoryModuleArrangeElementProperties : int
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
    /// <summary>
    /// Width sits between Name and ShareFilePath, so it is 10 and ShareFilePath becomes 11.
    /// </summary>
    Width,
    ShareFilePath,
    Height,
    Description,
    Thumbnail,
    DateLastModify,
    DateCreated,
    Author,
    Processor,
    AppVersion,
    FileSchema,
    IsValid,
    Variant,
    Color,
    FabricType,
  }
}
