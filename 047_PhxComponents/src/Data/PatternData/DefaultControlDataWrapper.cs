using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData;

/// <summary>
/// Holds the marker that a row or column stores for a control data kind instead of its own
/// object: "use the state's default of this kind". RowData.GetOrDefault swaps it for the parent
/// state's default object, IsDefault/IsDefaultControlDataWrapper recognise it by reference, and
/// the row save writes it as the default dummy control data ("d8X").
/// </summary>
internal static class DefaultControlDataWrapper
{
    /// <summary>
    /// The one marker object; rows compare against it by reference.
    /// </summary>
    public static readonly DefaultDummyControlData Default = new DefaultDummyControlData();
}
