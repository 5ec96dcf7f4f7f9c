/*
 * Extends the local folder contract with the knitting element type the folder is tied to.
 */
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

public interface IKnittingActionLocalFolderKnittingElementTypeViewModel :IKnittingActionLocalFolderViewModel
{
    KnittingElementTypes KnittingElementType { get; }
}
