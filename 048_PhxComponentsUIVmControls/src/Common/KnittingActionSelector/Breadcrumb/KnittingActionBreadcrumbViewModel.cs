using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

namespace Phx.Components.UI.VmControls.Common.KnittingActionSelector.Breadcrumb;

/// <summary>
/// Written from the knitting action selector, its only user (no file held it): the folder the
/// selector's breadcrumb shows, as a '/'-separated path of folder Guids whose last segment is the
/// folder's id (the selector reads it back as <c>CurrentFolderId</c>). Moving to another folder
/// raises <see cref="SelectedFolderChanged"/> with that folder, or with null when no folder of the
/// repository collection has the path's last id.
/// </summary>
public class KnittingActionBreadcrumbViewModel : ViewModelBase
{
    private string currentFolderPath = string.Empty;

    public KnittingActionBreadcrumbViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        PatternProjectDataViewModel = patternProjectDataViewModel;
    }

    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    public event EventHandler<FolderItem> SelectedFolderChanged;

    /// <summary>The sub-types the selector offers; set together with its list's.</summary>
    public IList<ModuleSubTypes> AllowedKnittingElementSubTypes { get; set; }

    /// <summary>The types the selector offers; set together with its list's.</summary>
    public IList<ModuleTypes> AllowedKnittingElementTypes { get; set; }

    /// <summary>The view's breadcrumb element, linked by the view once it is loaded.</summary>
    public FrameworkElement Breadcrumb { get; set; }

    /// <summary>The database folder the selector falls back to when its selection is empty.</summary>
    public Guid LastDataBaseFolder { get; set; }

    /// <summary>The topmost folder offered, as for the selector's change-directory entry.</summary>
    public Guid VisibleRootId { get; set; } = ConstantId.RootId;

    /// <summary>
    /// Setting a path that differs from the current one shows that folder and raises
    /// <see cref="SelectedFolderChanged"/>.
    /// </summary>
    public string CurrentFolderPath
    {
        get => currentFolderPath;
        set
        {
            value ??= string.Empty;
            if (currentFolderPath == value)
            {
                return;
            }
            currentFolderPath = value;
            OnAutoPropertyChanged();

            var folder = Guid.TryParse(value.Split('/').Last(), out var folderId) ? FindFolder(folderId) : null;
            SelectedFolderChanged?.Invoke(this, folder == null ? null : new FolderItem(folder));
        }
    }

    /// <summary>
    /// Shows the folder with the given id, or the folder that holds the element with that id.
    /// An id that names neither leaves the breadcrumb where it is.
    /// </summary>
    public void DisplayFolder(Guid id)
    {
        var folder = FindFolder(id)
                     ?? PatternProjectDataViewModel.RepositoryCollectionViewModel?.GetKnittingActionItemViewModel(new UnionKeKeyOrId(id))?.ParentFolder;
        if (folder != null)
        {
            CurrentFolderPath = PathOf(folder);
        }
    }

    /// <summary>
    /// Shows the project's local folder of the module with the given id: the folder of its module
    /// type, else the local knitting element folder.
    /// </summary>
    public void DisplayLocalModuleFolder(Guid moduleId)
    {
        var repositoryCollection = PatternProjectDataViewModel.RepositoryCollectionViewModel;
        if (repositoryCollection == null)
        {
            return;
        }
        var module = repositoryCollection.Elements.OfType<IModuleViewModelBase>()
                                         .FirstOrDefault(m => m.IsLocalElement && m.ModuleData != null && m.ModuleData.Id == moduleId);
        IKnittingActionFolderViewModel folder = module != null ? repositoryCollection.GetLocalModuleTypeFolder(module.ModuleType) : null;
        folder ??= repositoryCollection.KnittingActionLocalFolderModuleViewModel;
        if (folder != null)
        {
            CurrentFolderPath = PathOf(folder);
        }
    }

    private IKnittingActionFolderViewModel FindFolder(Guid id)
    {
        return PatternProjectDataViewModel.RepositoryCollectionViewModel?.Folders.FirstOrDefault(f => f.Id == id);
    }

    /// <summary>
    /// The folder's Guid path; the project's local folders have none, their path is their id.
    /// </summary>
    private static string PathOf(IKnittingActionFolderViewModel folder)
    {
        return string.IsNullOrEmpty(folder.GuidPath) ? folder.Id.ToString() : folder.GuidPath;
    }
}
