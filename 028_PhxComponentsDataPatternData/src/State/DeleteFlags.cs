/*
 * Combinable 16-bit flags selecting which kinds of data a delete covers; None selects none.
 */
namespace Phx.Components.Data.PatternData.State;

[Flags]
[EnumNativeExport]
public enum DeleteFlags : UInt16
{
    None = 0x0000,
    NeedleActions = 0x0001,
    Colors = 0x0002,
    ShapeSymbols = 0x0004,
    StitchLengths = 0x0008,
    PendingForm = 0x0010,
}
