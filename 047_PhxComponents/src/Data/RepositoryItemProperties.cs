/*
 * Generic repository item property keys, identical to RepositoryDirectoryProperties, so each
 * number maps to the same name in both.
 */
namespace Phx.Components.Data
{

    public enum RepositoryItemProperties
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
