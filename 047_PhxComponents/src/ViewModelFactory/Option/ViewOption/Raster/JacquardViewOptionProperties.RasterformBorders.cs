namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    /// <summary>
    /// Properties of the jacquard view options.
    /// </summary>
    public enum JacquardViewOptionProperties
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
        /// Property Zoom
        /// </summary>
        Zoom,
        /// <summary>
        /// Property ScrollViewerOrNeedlePositionOffset
        /// </summary>
        ScrollViewerOrNeedlePositionOffset,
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
        /// Property ControlDataLayout
        /// </summary>
        ControlDataLayout,
        /// <summary>
        /// Property ShowBigShapeSymbol
        /// </summary>
        ShowBigShapeSymbol,
        /// <summary>
        /// Property ShowNeedleAllocation
        /// </summary>
        ShowNeedleAllocation,
        /// <summary>
        /// Property ShowRacking
        /// </summary>
        ShowRacking,
        /// <summary>
        /// Property ShowStructureShadow
        /// </summary>
        ShowStructureShadow,
        /// <summary>
        /// Property ShowStitchDensityScaling
        /// </summary>
        ShowStitchDensityScaling,
        /// <summary>
        /// Property ShowSecondStitchLength
        /// </summary>
        ShowSecondStitchLength,
        /// <summary>
        /// Property ShowDrawingToolDistanceInformationControl
        /// </summary>
        ShowDrawingToolDistanceInformationControl,
        /// <summary>
        /// Property ShowKnittingElementBorder
        /// </summary>
        ShowKnittingElementBorder,
        /// <summary>
        /// Property ShowRasterformBorderColors
        /// </summary>
        ShowRasterformBorderColors,
        /// <summary>
        /// Property ShowRasterformSymbols
        /// </summary>
        ShowRasterformSymbols,
        /// <summary>
        /// Property IsModified
        /// </summary>
        IsModified,
    }
}
