using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Filters;

/// <summary>
/// The Guid differs from the other filter interfaces only in its last digit, so each one must stay
/// distinct. This Init returns nothing.
/// </summary>
[Guid("52706FAA-6C6D-4B17-8E98-61CCE645EED4")]
public interface IDesignStateFilter : IStateFilter
{
    /// <summary>
    /// Initializes the filter with the specified Design state data.
    /// </summary>
    /// <param name="designStateData">The Design state data.</param>
    /// <param name="showStart">Show start</param>
    void Init(IDesignStateData designStateData, bool showStart);
}
