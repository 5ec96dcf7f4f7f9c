using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Provides an abstraction for a color arrangement repository item.
/// </summary>
public interface IColorArrangementRepositoryViewModel : IColorArrangementViewModelBase, IKnittingActionRepositoryViewModelBase
{
    /// <summary>
    /// Gets the color arrangement data container.
    /// </summary>
    /// <returns>
    /// The  color arrangement data container.
    /// </returns>
    IRepositoryColorArrangement RepositoryColorArrangement { get; }
}
