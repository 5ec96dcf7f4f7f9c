/*
 * Search scope: the active directory alone or including its subdirectories.
 */
namespace KnitExplorer.RepositoryProviderViewModels.Search
{
    public enum DirectorySearchOption
    {
        ActiveDirectoryOnly,
        SubDirectoriesAlso
    }
}
