/*
 * Directory property keys that match RepositoryItemProperties member for member, so each name has
 * the same number, with ShareFilePath at 12.
 */
namespace Phx.Components.Data
{

    public enum RepositoryDirectoryProperties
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
        MetaData,
        IsKnitAndWear,
        ShareFilePath
    }
}
