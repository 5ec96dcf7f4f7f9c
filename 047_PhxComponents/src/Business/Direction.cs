/*
 * Four directions plus None, which is zero and the default value.
 */
namespace Phx.Components.Business
{
    public enum Direction
    {
        None,
        Up,
        Down,
        Left,
        Right
    }
}
