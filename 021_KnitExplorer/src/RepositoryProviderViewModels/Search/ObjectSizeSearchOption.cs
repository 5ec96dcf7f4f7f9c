/*
 * Size categories for filtering search results by object size.
 */
namespace KnitExplorer.RepositoryProviderViewModels.Search;

public enum ObjectSizeSearchOption
{
    Tiny,
    Small,
    Medium,
    Large,
    Huge,
    Giant
}
