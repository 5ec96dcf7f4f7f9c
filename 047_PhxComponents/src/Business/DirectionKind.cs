/*
 * Internal direction set without a None member, so its default value is ToLeft.
 */
namespace Phx.Components.Business
{
    internal enum DirectionKind
    {
        ToLeft,
        ToRight,
        ToTop,
        ToBottom
    }
}
