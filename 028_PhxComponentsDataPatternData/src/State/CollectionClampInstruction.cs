/*
 * Clamp, open and cut instructions per side, numbered 1 to 10, so zero matches no member.
 */
namespace Phx.Components.Data.PatternData.State;

[EnumNativeExport]
public enum CollectionClampInstruction
{
    ClampLeftInside = 1,
    ClampLeftOutside,
    ClampRightInside,
    ClampRightOutside,
    ClampOpenLeftInside,
    ClampOpenLeftOutside,
    ClampOpenRightInside,
    ClampOpenRightOutside,
    CutLeft,
    CutRight
}
