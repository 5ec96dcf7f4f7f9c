/*
 * State data tied to one pattern element that can compare itself with another such state.
 */
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData.State;

public interface IPatternElementStateData : IStateDataBase
{
    IPatternElementData PatternElement { get; }
    IStateCompareResult CompareTo(IPatternElementStateData otherState);
}
