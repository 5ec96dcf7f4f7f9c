namespace Phx.Components.UI.YcView.ViewModels;

/// <summary>
/// Direction of a property adjustment.
/// </summary>
public enum Direction
{
    /// <summary>
    /// Up.
    /// </summary>
    Up = 0,

    /// <summary>
    /// Down.
    /// </summary>
    Down = 1,

    /// <summary>
    /// Left.
    /// </summary>
    Left = 2,

    /// <summary>
    /// Right.
    /// </summary>
    Right = 3
}
