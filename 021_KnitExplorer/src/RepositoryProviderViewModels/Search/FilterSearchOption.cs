/*
 * Criteria a repository search can be filtered by.
 */
namespace KnitExplorer.RepositoryProviderViewModels.Search
{
    public enum FilterSearchOption
    {
        RepositoryItemType,
        KnittingElementType,
        ObjectSize,
        LastModified,
        DateCreated,
        KnittingElementSubType
    }
}
