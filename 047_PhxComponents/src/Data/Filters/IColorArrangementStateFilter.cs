using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Filters;

/// <summary>
/// The Guid fixes this interface's COM identity, so changing it breaks any lookup by that identity.
/// Init reports through its return value whether everything was found.
/// </summary>
[Guid("52706FAA-6C6D-4B17-8E98-61CCE645EED3")]
public interface IColorArrangementStateFilter : IStateFilter
{
    /// <summary>
    /// Initializes the filter with the color arrangement state.
    /// </summary>
    /// <param name="caState">The color arrangement state.</param>
    /// <param name="doOnlySearchArea">Ignore if the area of the search is the area, that will be marked.</param>
    /// <returns><c>true</c> if everything was finde; otherwise, <c>false</c>.</returns>
    bool Init([NotNull] IColorArrangementStateData caState, bool doOnlySearchArea);
}
