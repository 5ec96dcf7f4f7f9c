/*
 * Names four move directions; Left is the default zero value.
 */
namespace Phx.Components.UI
{
    internal enum MoveDirection
    {
        Left,
        Right,
        Up,
        Down
    }
}
