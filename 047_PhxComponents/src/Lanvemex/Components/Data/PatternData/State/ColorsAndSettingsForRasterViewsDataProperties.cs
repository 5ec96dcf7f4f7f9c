namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Defines all properties of class <see cref="ColorsAndSettingsForRasterViewsData"/>.
/// </summary>
public enum ColorsAndSettingsForRasterViewsDataProperties
{
    /// <summary>
    /// Gets/Set the color of the each main grid.
    /// </summary>
    GridMainColor,

    /// <summary>
    /// Gets/Set the distance between 2 main grid lines.
    /// </summary>
    GridMainDistance,

    /// <summary>
    /// Gets/Set the X-offset of the main grid.
    /// </summary>
    GridMainOffsetX,

    /// <summary>
    /// Gets/Set the Y-offset of the main grid.
    /// </summary>
    GridMainOffsetY,

    /// <summary>
    /// Gets/Set the color of the grid helper lines.
    /// </summary>
    GridHelpColor,

    /// <summary>
    /// Gets/Set the border color of knitting elements.
    /// </summary>
    KnittingElementBordersColor,

    /// <summary>
    /// Gets/Set the 'SingleStitchAllocationColor'.
    /// </summary>
    SingleStitchAllocationColor,

    /// <summary>
    /// Gets/Set the 'MultiStitchAllocationColor'.
    /// </summary>
    MultiStitchAllocationColor,

    /// <summary>
    /// Gets/Set the 'IsGridMainVisible'.
    /// </summary>
    IsGridMainVisible,

    /// <summary>
    /// Gets/Set the 'KwSingleStitchL0AllocationColor'.
    /// </summary>
    KwSingleStitchL0AllocationColor,

    /// <summary>
    /// Gets/Set the 'KwMultiStitchL0AllocationColor'.
    /// </summary>
    KwMultiStitchL0AllocationColor,

    /// <summary>
    /// Gets/Set the 'KwSingleStitchL1AllocationColor'.
    /// </summary>
    KwSingleStitchL1AllocationColor,

    /// <summary>
    /// Gets/Set the 'KwMultiStitchL1AllocationColor'.
    /// </summary>
    KwMultiStitchL1AllocationColor
}
