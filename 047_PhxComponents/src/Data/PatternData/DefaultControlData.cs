using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData;

/// <summary>
/// The plain default control data of a kind, as a new state's defaults start out: a new instance
/// of the kind's class (automatic, not transparent). The design filter state's copy gives the
/// kinds it copies this default.
/// </summary>
internal static class DefaultControlData
{
    /// <summary>
    /// A new control data object of <paramref name="kind"/> in its default state.
    /// </summary>
    public static IControlDataBase Get(ControlDataKind kind) => ControlDataCreator.CreateInstance(kind);
}
