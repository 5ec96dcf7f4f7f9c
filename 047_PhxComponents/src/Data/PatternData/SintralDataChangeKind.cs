namespace Phx.Components.Data.PatternData;

/// <summary>
/// Enum beschreibt Art, wie State Selection geändert wurde
/// </summary>
public enum SintralDataChangeKind
{
    /// <summary>
    /// CreateSintral is 0 and SintralOutOfDate is 1 by declaration order.
    /// </summary>
    CreateSintral,
    SintralOutOfDate
}
