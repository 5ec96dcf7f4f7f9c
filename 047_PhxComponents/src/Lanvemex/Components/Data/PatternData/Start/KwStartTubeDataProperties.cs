namespace Phx.Components.Data.PatternData.Start;

/// <summary>
/// Defines all properties of class <see cref="KwStartTubeData"/>.
/// </summary>
public enum KwStartTubeDataProperties
{
    /// <summary>
    /// Index of pipe data link.
    /// </summary>
    TubeDataLinkIndex,

    /// <summary>
    /// Gets / Sets percentage reduce width of first start.
    /// </summary>
    ReduceWidthOfFirstStart,

    /// <summary>
    /// The percentage amount of start rows in percent, which shall be knitted on different pipes elements.
    /// </summary>
    SuspendedRowsInPercent,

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
    /// Gets/sets the move step element mode.
    /// </summary>
    DoublingStepAutoMoveMode,

    /// <summary>
    /// Gets/sets the step offset of calculated insert position from middle of start element.
    /// </summary>
    MoveInsertPositionStartElementOffset,
}
