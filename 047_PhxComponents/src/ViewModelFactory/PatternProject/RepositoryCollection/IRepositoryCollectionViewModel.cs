using System;
using System.Collections.ObjectModel;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;

/// <summary>
/// Defines a view-bindable collection for the <see cref="IRepositoryCollectionData"/> object. The object contains a collection of <see cref="PatternElementRepositoryLinkViewModel"/> objects based on the <see cref="IRepositoryCollectionData.RepositoryLinkCollection"/> container and is used for the <i>MdiWindow</i> of the <i>LocalView</i> tool window.
/// </summary>
public interface IRepositoryCollectionViewModel : IRepositoryBase, IRepositoryDisplayName
{
    /// <summary>
    /// Gets <see cref="IPatternProjectDataViewModel"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternProjectDataViewModel"/> object.
    /// </returns>
    IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    /// <summary>
    /// Gets the view-bindable copy of <i> IRepositoryCollectionData.RepositoryLinkCollection</i> collection.
    /// </summary>
    /// <returns>
    /// The <see cref="ReadOnlyObservableCollection{T}"/> collection of <see cref="PatternElementRepositoryLinkViewModel"/> objects.
    /// </returns>
    ReadOnlyObservableCollection<IKnittingActionViewModelBase> Elements { get; }

    /// <summary>
    /// Gets the view-bindable copy of <i> IRepositoryCollectionData.KnittingActionsPatternElementGroupCollection</i> collection.
    /// </summary>
    /// <returns>
    /// The <see cref="ReadOnlyObservableCollection{T}"/> collection of <see cref="IKnittingActionFolderViewModel"/> objects.
    /// </returns>
    ReadOnlyObservableCollection<IKnittingActionFolderViewModel> Folders { get; }

    /// <summary>
    /// Gets <see cref="IRepositoryProvider"/> object.
    /// </summary>
    /// <returns>
    /// The <see cref="IRepositoryProvider"/> object.
    /// </returns>
    IRepositoryProvider RepositoryProvider { get; }

    /// <summary>
    /// Occurs when modules type has changed.
    /// </summary>
    event EventHandler<IModuleLocalViewModel> KnittingElementTypeChanged;

    /// <summary>
    /// Occurs when item view-model for action change occurred while structure remained the same.
    /// </summary>
    event EventHandler<IKnittingActionViewModelBase> KnittingActionItemViewModelChanged;

    /// <summary>
    /// Occurs when container view-model for action change occurred while structure remained the same.
    /// </summary>
    event EventHandler<IKnittingActionFolderViewModel> KnittingActionFolderViewModelChanged;

    /// <summary>
    /// Returns <see cref="IKnittingActionViewModelBase"/> view model based on the provided <see cref="UnionKeyOrId"/> object.
    /// </summary>
    IKnittingActionViewModelBase GetKnittingActionItemViewModel(UnionKeyOrId unionKeyOrId);

    /// <summary>
    /// Returns <see cref="IRepositoryLink"/> target object based on the provided <see cref="UnionKeKeyOrId"/> object.
    /// </summary>
    IKnittingActionViewModelBase GetKnittingActionItemViewModel(UnionKeKeyOrId unionKeyOrId);

    /// <summary>
    /// Return the <see cref="IPatternElementViewModelBase"/> target view-model object based on the provided <see cref="UnionKeKeyOrId"/> object.
    /// </summary>
    IPatternElementViewModelBase GetPatternElementViewModelBase(UnionKeKeyOrId unionKeyOrId);

    /// <summary>
    /// Returns the <see cref="IColorArrangementViewModelBase"/> target view-model object based on the provided <see cref="UnionKeKeyOrId"/> object.
    /// </summary>
    IColorArrangementViewModelBase GetColorArrangementItemViewModel(UnionKeKeyOrId unionKeyOrId);

    /// <summary>
    /// Get the <see cref="INeedleActionRepositoryViewModel"/> target view-model object based on the provided <see cref="UnionKeKeyOrId"/> object.
    /// </summary>
    INeedleActionRepositoryViewModel GetNeedleActionRepositoryViewModel(UnionKeKeyOrId unionKeyOrId);

    /// <summary>
    /// Get the <see cref="IKnittingActionRepositoryLinkViewModel"/> target view-model object based on the provided <see cref="UnionKeKeyOrId"/> object.
    /// </summary>
    IKnittingActionRepositoryLinkViewModel GetKnittingActionRepositoryLinkViewModel(UnionKeKeyOrId unionKeyOrId);

    /// <summary>
    /// generates XAML for Breadcrumb navigation
    /// </summary>
    string GenerateXmlForBreadcrumb(bool forceUpdate = false);

    /// <summary>
    /// Gets <see cref="IKnittingActionLocalFolderViewModel"/> view-model object of the <i>non type specific</i> local folder.
    /// </summary> 
    IKnittingActionLocalFolderViewModel KnittingActionLocalFolderViewModel { get; }

    /// <summary>
    /// Gets <see cref="IKnittingActionLocalFolderKnittingElementTypeViewModel"/> view-model object of the <i>module</i> local folder.
    /// </summary>
    IKnittingActionLocalFolderKnittingElementTypeViewModel KnittingActionLocalFolderModuleViewModel { get; }

    /// <summary>
    /// Gets <see cref="IKnittingActionLocalFolderKnittingElementTypeViewModel"/> view-model object of the <i>color arrangement</i> local folder.
    /// </summary>
    IKnittingActionLocalFolderKnittingElementTypeViewModel KnittingActionLocalFolderColorArrangementViewModel { get; }

    /// <summary>
    /// Gets <see cref="IKnittingActionLocalFolderKnittingElementTypeViewModel"/> view-model object of the <i>module arrangement</i> local folder.
    /// </summary>
    IKnittingActionLocalFolderKnittingElementTypeViewModel KnittingActionLocalFolderModuleArrangementViewModel { get; }

    /// <summary>
    /// Gets the <see cref="IKnittingActionLocalFolderKnittingElementTypeViewModel"/> view-model object of the <i>pattern element</i> local folder.
    /// </summary>
    IKnittingActionLocalFolderKnittingElementTypeViewModel KnittingActionLocalFolderPatternElementViewModel { get; }

    /// <summary>
    /// Gets the <see cref="IKnittingActionLocalFolderModuleTypeViewModel"/> view-model object of the local folder by the specified module type.
    /// </summary>
    /// <returns>
    /// The <see cref="IKnittingActionLocalFolderModuleTypeViewModel"/> view-model object.
    /// </returns>
    IKnittingActionLocalFolderModuleTypeViewModel GetLocalModuleTypeFolder(ModuleTypes moduleType);
}
