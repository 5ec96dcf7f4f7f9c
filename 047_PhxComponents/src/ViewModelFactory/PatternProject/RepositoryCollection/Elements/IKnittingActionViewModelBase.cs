using System;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Provides an abstraction for the <see cref="IRepositoryCollectionData"/>
/// element types and the actions which can be performed on these element types.
/// </summary>
public interface IKnittingActionViewModelBase : IRepositoryBindingBase, IComparable<IKnittingActionViewModelBase>, IHighlightMouseOverInformation
{
    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <returns>
    /// The name (alphanumeric unique identifier) of the module.
    /// </returns>
    string Name { get; }

    /// <summary>
    /// Gets <see cref="UnionKeKeyOrId"/> object, which either represents the repository key or an id value stored in repository ContextMenu..
    /// </summary>
    /// <returns>
    /// The <see cref="UnionKeKeyOrId"/> object.
    /// </returns>
    UnionKeKeyOrId KeyOrId { get; }

    /// <summary>
    /// Gets a value indicating whether <i>isFirmware</i> value was read and loaded from a firmware folder.
    /// </summary>
    /// <returns>
    /// A value indicating whether <i>isFirmware</i> value was read and loaded from a firmware folder.
    /// </returns>
    bool IsFirmware { get; }

    /// <summary>
    /// Gets a value indicating whether loaded element version is incompatible to repository version.
    /// </summary>
    /// <returns>
    /// A value indicating whether loaded element version is incompatible to repository version.
    /// </returns>
    bool IsFileVersionIncompatible { get; }

    /// <summary>
    /// Gets a value indicating whether <i>IsFromDb</i> value was read and loaded from a WissenDb data object.
    /// </summary>
    /// <returns>
    /// A value indicating whether <i>IsFromDb</i> value was read and loaded from a WissenDb data object.
    /// </returns>
    bool IsFromDb { get; }

    /// <summary>
    /// Gets a value indicating whether the object is local or belongs to a global repository.
    /// </summary>
    bool IsLocalElement { get; }

    /// <summary>
    /// Gets a value indicating whether the <see cref="IKnittingActionViewModelBase"/> object is excluded and hidden from the specific view of the user.
    /// </summary>
    bool IsHidden { get; }

    /// <summary>
    /// Gets the kind of knitting action: Module, ModuleArrangement, PatternElement or ColorArrangement.
    /// </summary>
    /// <returns>
    /// A value indicating the knitting action kind.
    /// </returns>
    KnittingActionKind KnittingActionKind { get; }

    /// <summary>
    /// Gets a value indicating whether the knitting action is a repository item or defined within in the local scope.
    /// </summary>
    /// <returns>
    /// A value indicating whether the knitting action is a repository item or defined within in the local scope.
    /// </returns>
    bool IsRepositoryElement { get; }

    /// <summary>
    /// Gets the parent folder.
    /// </summary>
    /// <returns>
    /// The <see cref="IKnittingActionFolderViewModel"/> parent folder.
    /// </returns>
    IKnittingActionFolderViewModel ParentFolder { get; }

    /// <summary>
    /// Gets <see cref="IPatternProjectDataViewModel"/>  object.
    /// </summary>
    /// <returns>
    /// The <see cref="IPatternProjectDataViewModel"/> object.
    /// </returns>
    IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the knitting action has been modified since it has been opened in the <i>IRasterView</i> rendering.
    /// </summary>
    bool IsModifiedInRasterView { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the knitting action has been opened in the <i>IRasterView</i> as an independent <i>MDI child window</i>.
    /// </summary>
    bool IsOpenInRasterView { get; set; }

    /// <summary>
    /// Gets a value indicating whether the <see cref="IKnittingActionViewModelBase"/> is a Jacquard symbol
    /// </summary>
    bool IsJacquardSymbol { get; }
}
