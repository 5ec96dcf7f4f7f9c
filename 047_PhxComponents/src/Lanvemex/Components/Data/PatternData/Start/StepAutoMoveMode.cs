namespace Phx.Components.Data.PatternData.Start;

/// <summary>
/// Defines how a step element should be moved.
/// </summary>
public enum StepAutoMoveMode
{
    /// <summary>
    /// Move is not allowed.
    /// </summary>
    NotMove,

    /// <summary>
    /// Move to front loop on tube machine.
    /// </summary>
    MoveToFrontLoop,

    /// <summary>
    /// Move to rear loop on tube machine.
    /// </summary>
    MoveToRearLoop
}
