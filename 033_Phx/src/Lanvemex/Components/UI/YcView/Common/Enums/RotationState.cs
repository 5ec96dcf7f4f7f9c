namespace Phx.Components.UI.YcView.Common.Enums;

/// <summary>
/// Rotation state.
/// </summary>
public enum RotationState
{
    /// <summary>
    /// Front side.
    /// </summary>
    Front = 0,

    /// <summary>
    /// Back side.
    /// </summary>
    Back = 1,

    /// <summary>
    /// Left side.
    /// </summary>
    LeftSide = 2
}
