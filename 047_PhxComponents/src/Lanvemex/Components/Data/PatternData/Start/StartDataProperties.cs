namespace Phx.Components.Data.PatternData.Start;

/// <summary>
/// Defines all properties of class <see cref="StartData"/>.
/// </summary>
public enum StartDataProperties
{
    /// <summary>
    /// Gets / Sets the start element references.
    /// </summary>
    StartElementKeyOrId,

    /// <summary>
    /// Gets/sets the keys of row range mark, which should be used to calculate start row range.
    /// </summary>
    StartRowRangeMarkKeys,

    /// <summary>
    /// Gets / Sets the 'ColorKey'.
    /// </summary>
    ColorKey,

    /// <summary>
    /// Gets / Sets the 'DesignHeightInRows'.
    /// </summary>
    DesignHeightInRows,

    /// <summary>
    /// Gets / Sets the use doubling.
    /// </summary>
    UseDoubling,

    /// <summary>
    /// Gets / Sets whether to use inverse doubling.
    /// </summary>
    UseInverseDoubling,

    /// <summary>
    /// Gets / Sets the element reference which is used to fill between doubling markers.
    /// </summary>
    DoublingElementKeyOrId,

    /// <summary>
    /// Gets / Sets the element reference which is used to fill between inverse doubling markers.
    /// </summary>
    InverseDoublingElementKeyOrId,

    /// <summary>
    /// Gets / Sets the DoublingWidthLeft.
    /// </summary>
    DoublingWidthLeft,

    /// <summary>
    /// Gets / Sets the DoublingWidthRight.
    /// </summary>
    DoublingWidthRight,

    /// <summary>
    /// Gets / Sets the InverseDoublingWidthLeft.
    /// </summary>
    InverseDoublingWidthLeft,

    /// <summary>
    /// Gets / Sets the InverseDoublingWidthRight.
    /// </summary>
    InverseDoublingWidthRight,

    /// <summary>
    /// Gets or sets whether start repeat / end area shall be used in addition to main start area.
    /// </summary>
    UseStartRepeatAndEndArea,

    /// <summary>
    /// Gets / Sets the DoublingDistanceToMiddleMode.
    /// </summary>
    DoublingDistanceToMiddleMode,

    /// <summary>
    /// Gets / Sets the DoublingDistanceToMiddleFixedValue.
    /// </summary>
    DoublingDistanceToMiddleFixedValue,

    /// <summary>
    /// Gets / Sets the DoublingDistanceToEachOtherMode.
    /// </summary>
    DoublingDistanceToEachOtherMode,

    /// <summary>
    /// Gets / Sets the DoublingDistanceToEachOtherFixedValue.
    /// </summary>
    DoublingDistanceToEachOtherFixedValue,

    /// <summary>
    /// Gets / Sets the DoublingShapeNarrowingLook.
    /// </summary>
    DoublingShapeNarrowingLook,

    /// <summary>
    /// Gets / Sets the DoublingShapeOverlapWidthNarrowing.
    /// </summary>
    DoublingShapeOverlapWidthNarrowing,

    /// <summary>
    /// Gets or sets the automatically step moving mode.
    /// </summary>
    DoublingStepAutoMoveMode,

    /// <summary>
    /// Gets/sets the step offset of calculated insert position from middle of start element.
    /// </summary>
    MoveInsertPositionStartElementOffset,
}
