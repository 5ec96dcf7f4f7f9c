using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Breadcrumb;

/// <summary>
/// Written (no file held it): the folder the knitting action breadcrumb shows, handed to
/// <see cref="KnittingActionBreadcrumbViewModel.SelectedFolderChanged"/>.
/// </summary>
public class FolderItem
{
    public FolderItem(IKnittingActionFolderViewModel folderViewModel)
    {
        FolderViewModel = folderViewModel;
    }

    public IKnittingActionFolderViewModel FolderViewModel { get; }
}
