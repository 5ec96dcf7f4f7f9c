/*
 * A direction within a state; None is the default value, zero.
 */
namespace Phx.Components.Data.PatternData.State;

public enum StateDirection
{
    None,
    Left,
    Right,
    Up,
    Down,
}
