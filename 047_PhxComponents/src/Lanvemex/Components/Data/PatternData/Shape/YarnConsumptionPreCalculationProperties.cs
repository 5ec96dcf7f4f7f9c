namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines all properties of class <see cref="YarnConsumptionPreCalculationData"/>.
/// </summary>
public enum YarnConsumptionPreCalculationProperties
{
    /// <summary>
    /// Gets/sets the yarn key with used value percent.
    /// </summary>
    YarnNumbersAndValues,

    /// <summary>
    /// Gets/sets the weight.
    /// </summary>
    Weight,

    /// <summary>
    /// Gets / Sets whether the <see cref="Weight" /> is set by user input or not
    /// </summary>
    IsWeightSetByUser,

    /// <summary>
    /// Gets/sets the stitch count of shape element.
    /// </summary>
    StitchCount
}
