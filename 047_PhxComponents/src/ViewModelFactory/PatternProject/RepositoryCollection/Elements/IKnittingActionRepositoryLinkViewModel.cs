using Phx.Components.Data;
using Phx.Components.Data.PatternData;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Provides an abstraction for a dependent <see cref="IRepositoryLink"/> item which references or points to a non-dependent item target.
/// </summary>
public interface IKnittingActionRepositoryLinkViewModel : IKnittingActionRepositoryViewModelBase
{
    /// <summary>
    /// Returns the actual repository view-model object which could be an element target from the context on an <see cref="IRepositoryCollectionData"/> object or
    /// another <see cref="IKnittingActionRepositoryLinkViewModel"/> view-model which forwards this question until the root view-model element is reached.
    /// </summary>
    IKnittingActionRepositoryViewModelBase RealAction { get; }

    /// <summary>
    /// Returns the <see cref="IRepositoryLink"/> data container.
    /// </summary>
    IRepositoryLink RepositoryLink { get; }
}
