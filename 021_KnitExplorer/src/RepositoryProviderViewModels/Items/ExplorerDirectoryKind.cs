/*
 * Kinds of directory shown in the repository explorer.
 */
namespace KnitExplorer.RepositoryProviderViewModels.Items
{
    public enum ExplorerDirectoryKind
    {
        SubDirectory,
        QuickAccess,
        RecycleBin,
        LocalDepot,
        Team,
        Share
    }
}
