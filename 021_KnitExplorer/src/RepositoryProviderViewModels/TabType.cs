/*
 * Tabs available in the repository provider view.
 */
namespace KnitExplorer.RepositoryProviderViewModels
{
    public enum TabType
    {
        Home,
        View,
        Development,
        Search
    }
}
