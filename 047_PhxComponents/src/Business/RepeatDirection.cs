/*
 * Horizontal repeat direction; Undefined, member zero, is the default.
 */
namespace Phx.Components.Business
{
    public enum RepeatDirection
    {
        Undefined,

        LeftToRight,

        RightToLeft
    }
}
