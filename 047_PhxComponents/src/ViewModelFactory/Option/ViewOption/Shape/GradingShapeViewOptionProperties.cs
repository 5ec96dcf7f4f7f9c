namespace Phx.Components.ViewModelFactory.Option.ViewOption.Shape
{
    /// <summary>
    /// Properties of the grading shape view options.
    /// </summary>
    public enum GradingShapeViewOptionProperties
    {
        /// <summary>
        /// Property Id
        /// </summary>
        Id,
        /// <summary>
        /// Property SerializationId
        /// </summary>
        SerializationId,
        /// <summary>
        /// Property ScrollViewerOrNeedlePositionOffset
        /// </summary>
        ScrollViewerOrNeedlePositionOffset,
        /// <summary>
        /// Property Zoom
        /// </summary>
        Zoom,
        /// <summary>
        /// Property InitialFloatingSize
        /// </summary>
        InitialFloatingSize,
        /// <summary>
        /// Property OpenFloating
        /// </summary>
        OpenFloating,
        /// <summary>
        /// Property LastDisplayContainer
        /// </summary>
        LastDisplayContainer,
        /// <summary>
        /// Property ShowControlDimension
        /// </summary>
        ShowControlDimension,
        /// <summary>
        /// Property ShowKnittingRange
        /// </summary>
        ShowKnittingRange,
        /// <summary>
        /// Property ShowMainLinesInSubColors
        /// </summary>
        ShowMainLinesInSubColors,
        /// <summary>
        /// Property ShowMarkPointImages
        /// </summary>
        ShowMarkPointImages,
        /// <summary>
        /// Property ShowReferenceImage
        /// </summary>
        ShowReferenceImage,
        /// <summary>
        /// Property ShowStitchRaster
        /// </summary>
        ShowStitchRaster,
        /// <summary>
        /// Property ShowSymmetryAxis
        /// </summary>
        ShowSymmetryAxis,
        /// <summary>
        /// Property ShowToolTip
        /// </summary>
        ShowToolTip,
        /// <summary>
        /// Property ShowViewInStitchUnit
        /// </summary>
        ShowViewInStitchUnit,
        /// <summary>
        /// Property KnittingRangeShowMode
        /// </summary>
        KnittingRangeShowMode,
        ///<summary>
        /// property showAllSizes
        ///</summary>
        ShowAllSizes,
        ///<summary>
        /// property showGradingDimension
        ///</summary>
        ShowGradingDimension,
        ///<summary>
        /// property showGradingDimensionCorrectionValue
        ///</summary>
        ShowGradingDimensionCorrectionValue,
        ///<summary>
        /// property showGradingDimensionMasters
        ///</summary>
        ShowGradingDimensionMasters,
        ///<summary>
        /// property showMixedItemBorderAlways
        ///</summary>
        ShowMixedItemBorderAlways,
        ///<summary>
        /// property showMixedItemHeaderAlways
        ///</summary>
        ShowMixedItemHeaderAlways,
        ///<summary>
        /// property showSteppingInfo
        ///</summary>
        ShowSteppingInfo,
    }
}
