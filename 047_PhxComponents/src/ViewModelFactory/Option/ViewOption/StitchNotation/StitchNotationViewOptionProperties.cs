namespace Phx.Components.ViewModelFactory.Option.ViewOption.StitchNotation
{
    /// <summary>
    /// Properties of the stitch notation view options.
    /// </summary>
    public enum StitchNotationViewOptionProperties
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
        /// Property ShowNeedleAllocation
        /// </summary>
        ShowNeedleAllocation,
        /// <summary>
        /// Property ShowYarnCarrier
        /// </summary>
        ShowYarnCarrier,
        /// <summary>
        /// Property ShowYarnCarrierColor
        /// </summary>
        ShowYarnCarrierColor
    }
}
