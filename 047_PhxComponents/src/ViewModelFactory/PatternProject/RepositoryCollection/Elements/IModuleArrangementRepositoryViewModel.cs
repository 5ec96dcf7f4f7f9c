using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Provides an abstraction for a module arrangement repository item.
/// </summary>
public interface IModuleArrangementRepositoryViewModel : IModuleArrangementViewModelBase, IKnittingActionRepositoryViewModelBase
{
    /// <summary>
    /// Gets the module arrangement data container.
    /// </summary>
    /// <returns>
    /// The  modulearrangement data container.
    /// </returns>
    IRepositoryModuleArrangement RepositoryModuleArrangement { get; }
}
