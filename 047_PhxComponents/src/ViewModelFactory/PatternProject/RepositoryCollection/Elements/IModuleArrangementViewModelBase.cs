using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Provides an abstraction for a module arrangement element.
/// </summary>
public interface IModuleArrangementViewModelBase : IKnittingElementViewModelBase
{
    /// <summary>
    /// Returns base <see cref="IModuleArrangementData"/> container.
    /// </summary>
    /// <returns>
    /// The base <see cref="IModuleArrangementData"/> container.
    /// </returns>
    IModuleArrangementData ModuleArrangementData { get; }
}
