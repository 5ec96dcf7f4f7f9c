using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Provides an abstraction for a color arrangement element.
/// </summary>
public interface IColorArrangementViewModelBase : IKnittingElementViewModelBase
{
    /// <summary>
    /// Returns base <see cref="IColorArrangementData"/> container.
    /// </summary>
    /// <returns>
    /// The base <see cref="IColorArrangementData"/> container.
    /// </returns>
    IColorArrangementData ColorArrangementData { get; }
}
