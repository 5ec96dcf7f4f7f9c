using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using _ = System.Int32;


namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Filters are combined with OR, so a row is returned if any one filter matches it.
/// </summary>
public interface IFilter< T >
{
    /// <summary>
    /// Get rows which fullfill fullfill a set of filters in OR combination.
    /// </summary>
    /// <param name="filtercollection">Set of filters corresponding to specified features</param>
    /// <returns>Filtered data</returns>
    T[] GetFilteredData(FilterCollection<T> filtercollection);
}
