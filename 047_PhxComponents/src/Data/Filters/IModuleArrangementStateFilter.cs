using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Filters;

/// <summary>
/// The Guid fixes this interface's COM identity. Init reports through its return value whether
/// everything was found in the arrangement state.
/// </summary>
[Guid("52706FAA-6C6D-4B17-8E98-61CCE645EED6")]
public interface IModuleArrangementStateFilter : IStateFilter
{
    /// <summary>
    /// Initializes the filter with the arrangement state.
    /// </summary>
    /// <param name="maState">The arrangement state.</param>
    /// <param name="doOnlySearchArea">Ignore if the area of the search is the area, that will be marked.</param>
    /// <returns><c>true</c> if everything was finde; otherwise, <c>false</c>.</returns>
    bool Init([NotNull] IModuleArrangementStateData maState, bool doOnlySearchArea);
}
