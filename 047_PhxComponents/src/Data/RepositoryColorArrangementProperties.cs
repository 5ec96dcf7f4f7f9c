/*
 * Keys for color arrangement properties. ItemId through Name hold 0 to 9, the same as in the other
 * repository property enums, and inserting a member renumbers every later one.
 */
namespace Phx.Components.Data
{
    public enum RepositoryColorArrangementProperties
    {
        ItemId,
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
        Width,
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
        IsWarp
    }
}
