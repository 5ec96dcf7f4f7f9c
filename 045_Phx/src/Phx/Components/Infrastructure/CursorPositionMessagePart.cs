/*
 * Three cursor position message parts, implicitly numbered 0, 1 and 2.
 */
namespace Phx.Components.Infrastructure
{
    public enum CursorPositionMessagePart
    {
        NeedleArea,

        OutOfRange,

        Fabricview,
    }
}
