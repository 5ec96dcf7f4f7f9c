namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Specifies an enumeration for handling of the <see cref="MultiStepWideningItemData.StepWidth"/>.
/// </summary>
public enum ShapeOverlapWidthWidening
{
    /// <summary>
    /// Automatic leaves the width choice to the calculation.
    /// </summary>
    Automatic,
    /// <summary>
    /// One and Two sit at ordinal 1 and 2, so casting to int gives the number.
    /// </summary>
    One,
    Two
}
