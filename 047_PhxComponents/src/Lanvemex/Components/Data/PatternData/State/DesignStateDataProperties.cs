namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Defies all properties of class <see cref="DesignStateData"/>.
/// </summary>
public enum DesignStateDataProperties
{
    /// <summary>
    /// Gets/Sets the watermark text.
    /// </summary>
    Watermark,

    /// <summary>
    /// Gets/Sets the stitch density for needle.
    /// </summary>
    StitchDensityNeedles,

    /// <summary>
    /// Gets/Sets the stitch density for rows.
    /// </summary>
    StitchDensityRows,

    /// <summary>
    /// Gets/Sets the 'IsStitchDensityInInch'.
    /// </summary>
    IsStitchDensityInInch,

    /// <summary>
    /// Gets/Sets the 'IsTwoPieces'.
    /// </summary>
    IsTwoPieces,

    /// <summary>
    /// Gets/Sets the 'Id'.
    /// </summary>
    Id,

    /// <summary>
    /// Members are listed without explicit values, so their ordinal depends on this order.
    /// Inserting or reordering entries here changes the numbers of every later property.
    /// </summary>
    EvidenceMessages,

    /// <summary>
    /// Gets/Sets the finishing state.
    /// </summary>
    FinishingState,

    /// <summary>
    /// Gets/Sets the design filter state.
    /// </summary>
    DesignFilterState,

    /// <summary>
    /// Gets/Sets the number of inserted rows by start.
    /// </summary>
    NumberInsertedRowsByStart
}
