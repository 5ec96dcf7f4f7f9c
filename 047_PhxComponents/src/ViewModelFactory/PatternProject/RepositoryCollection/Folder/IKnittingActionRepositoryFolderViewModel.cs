/*
 * Extends the general folder contract with the repository directory it wraps.
 */
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

public interface IKnittingActionRepositoryFolderViewModel : IKnittingActionFolderViewModel
{
    IRepositoryDirectory RepositoryDirectory { get; }
}
