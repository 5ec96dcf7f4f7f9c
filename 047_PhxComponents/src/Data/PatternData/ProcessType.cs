namespace Phx.Components.Data.PatternData;

/// <summary>
/// The kind of process related to some reference data
/// </summary>
public enum ProcessType
{
    /// <summary>
    /// Undo is 0 and Redo is 1, so a default ProcessType is Undo.
    /// </summary>
    Undo,
    Redo
}
