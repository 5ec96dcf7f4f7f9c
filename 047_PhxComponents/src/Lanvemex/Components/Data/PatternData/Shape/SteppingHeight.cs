namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Specifies on which rows a stepping may take place.
/// </summary>
public enum SteppingHeight
{
    /// <summary>
    /// Stepping on any row.
    /// </summary>
    Arbitrary,

    /// <summary>
    /// Stepping on even numbered rows.
    /// </summary>
    OnEvenNumberedRows,

    /// <summary>
    /// Stepping on odd numbered rows.
    /// </summary>
    OnOddNumberedRows,

    /// <summary>
    /// Stepping on even numbered rows on the left and odd numbered rows on the right.
    /// </summary>
    OnLeftEvenOnRightOddNumberedRows,

    /// <summary>
    /// Stepping on odd numbered rows on the left and even numbered rows on the right.
    /// </summary>
    OnLeftOddOnRightEvenNumberedRows
}
