using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Provides an abstraction for a knitting action/item type which uses the repository sorting/ordering mechanism and implements the same naming as defined on the <see cref="IRepositoryCollectionData"/> container.
/// </summary>
public interface IKnittingActionRepositoryViewModelBase : IKnittingActionViewModelBase, IComparable<IKnittingActionRepositoryViewModelBase>, IKnittingActionPropertyId
{
    /// <summary>
    /// Returns the primary sorting value of the repository.
    /// </summary>
    /// <returns>
    /// The primary sorting value.
    /// </returns>
    short SortIndex { get; }

    /// <summary>
    /// Returns the repository type.
    /// </summary>
    /// <returns>
    /// The repository type.
    /// </returns>
    RepositoryItemType RepositoryType { get; }

    /// <summary>
    /// Returns the <see cref="IRepositoryItemBase"/> data container.
    /// </summary>
    IRepositoryItemBase RepositoryItemBase { get; }
}
