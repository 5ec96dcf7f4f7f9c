namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Specifies an enumeration for handling of the <see cref="MultiStepNarrowingItemData.StepWidth"/>.
/// </summary>
public enum ShapeOverlapWidthNarrowing
{
    /// <summary>
    /// Automatic leaves the width choice to the calculation.
    /// </summary>
    Automatic,
    /// <summary>
    /// The named values One to Six sit at ordinal 1 to 6, so casting to int gives the number.
    /// </summary>
    One,
    Two,
    Three,
    Four,
    Five,
    Six
}
