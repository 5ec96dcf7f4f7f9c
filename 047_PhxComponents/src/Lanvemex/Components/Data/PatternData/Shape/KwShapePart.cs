namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Kw shape part
/// </summary>
public enum KwShapePart
{
    /// <summary>
    /// Kw shape undefined
    /// </summary>
    Undefined = 0,

    /// <summary>
    /// Kw shape front
    /// </summary>
    KwFront = 1,

    /// <summary>
    /// Kw shape rear
    /// </summary>
    KwRear = 2,

    /// <summary>
    /// Kw shape sleeve
    /// </summary>
    KwSleeve = 3,

    /// <summary>
    /// Kw shape collar
    /// </summary>
    KwCollar = 4,
}
