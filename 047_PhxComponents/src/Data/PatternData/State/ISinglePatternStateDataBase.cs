using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// This interface shall be implemented by all states, that have an own singlepattern
/// such as Expanded states
/// </summary>
public interface ISinglePatternStateDataBase : IStateDataBase
{
    /// <summary>
    /// States implementing this own their single pattern.
    /// </summary>
    ISinglePatternData SinglePattern { get; }
}
