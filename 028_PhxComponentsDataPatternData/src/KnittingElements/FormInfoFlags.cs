/*
 * Byte flags that combine freely; None is zero, with no flag set.
 */
namespace Phx.Components.Data.PatternData.KnittingElements;

[Flags]
[EnumNativeExport]
public enum FormInfoFlags : byte
{
    None = 0,
    FadeOutKnittingElement = 0x01,
    FormSignal = 0x02,
    FormMiddlePos = 0x04,

    OverlaySignal = 0x08,
}
