/*
 * Extends the local folder contract with the module type the folder is tied to.
 */
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

public interface IKnittingActionLocalFolderModuleTypeViewModel : IKnittingActionLocalFolderViewModel
{
    ModuleTypes ModuleType { get; }
}
