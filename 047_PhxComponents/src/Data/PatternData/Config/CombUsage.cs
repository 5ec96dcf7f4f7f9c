namespace Phx.Components.Data.PatternData.Config;

/// <summary>
/// Defines how is comb used
/// </summary>
public enum CombUsage
{
    /// <summary>
    /// Comb is not used
    /// </summary>
    None,

    /// <summary>
    /// Comb is used in the normal case
    /// </summary>
    Comb,

    /// <summary>
    /// Comb is used in combination with knitting piece transition
    /// </summary>
    KnittingPieceTransition
}
