using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Describes whether racking is considered in a calculation or not.
/// </summary>
[UsedImplicitly]
public enum ConsiderRacking
{
    /// <summary>
    /// None ignores racking. The other two values include the destination position, and the last
    /// one includes the source as well.
    /// </summary>
    None,
    OnlyDestinationPosition,
    SourceAndDestinationPosition
}
