namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Defines all properties of class <see cref="SingleShapeMetaData"/>.
/// </summary>
public enum SingleShapeMetaDataProperties
{
    /// <summary>
    /// Gets or sets a value whether the fabric piece currently behind this meta data 
    /// should be considered for knitting (true) or not (false).
    /// If a pattern is checked depends on that value and on an optional selection of the design step.
    /// </summary>
    IsChecked,

    /// <summary>
    /// Gets / sets whether the fabric piece currently behind this meta data is valid or invalid. This means is it has a valid geometry.
    /// </summary>
    IsValid,

    /// <summary>
    /// Gets/Sets the position the single shape has in grading view.
    /// </summary>
    GradingViewPosition,

    /// <summary>
    /// Gets/Sets the thumbnail image data as byte array.
    /// </summary>
    ThumbnailData,

}
