using Phx.Components.Business;
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

/// <summary>
/// Provides an abstraction for a module repository item.
/// </summary>
public interface IModuleRepositoryViewModel : IModuleViewModelBase, IKnittingActionPropertyId, IKnittingActionRepositoryViewModelBase
{
    /// <summary>
    /// Gets cached <see cref="IRowRangeGrouper"/> data used for <i>LightBox</i> rendering mode of the module.
    /// </summary>
    /// <returns>
    /// The cached <see cref="IRowRangeGrouper"/> data used for <i>LightBox</i> rendering mode of the module.
    /// </returns>
    IRowRangeGrouperCache RowRangeGrouperCache { get; }

    /// <summary>
    /// Gets <see cref="IRepositoryModule"/> container object.
    /// </summary>
    /// <returns>
    /// The <see cref="IRepositoryModule"/> container object.
    /// </returns>
    IRepositoryModule RepositoryModule { get; }

    /// <summary>
    /// Gets the value indicating if data from a <i>.kw file</i> has been loaded or if data was requested whether the loaing proccess has already been finished.
    /// </summary>
    bool IsKnittingElementDataLoaded { get; }
}
