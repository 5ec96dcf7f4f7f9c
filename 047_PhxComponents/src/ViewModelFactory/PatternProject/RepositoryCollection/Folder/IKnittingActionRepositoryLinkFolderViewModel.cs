/*
 * Describes a folder reached through a repository link, exposing both the link and the source
 * folder view model beside it.
 */
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

public interface IKnittingActionRepositoryLinkFolderViewModel : IKnittingActionRepositoryFolderViewModel
{
    IKnittingActionRepositoryFolderViewModel SourceFolderViewModel { get; }
    IRepositoryLink RepositoryLink { get; }
}
