using System;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    /// <summary>
    /// Properties of the yarn carrier options.
    /// </summary>
    public enum RasterViewYarnCarrierOptionProperties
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
        /// Property ShowYarnCarrierColors
        /// </summary>
        ShowYarnCarrierColors,
        /// <summary>
        /// Property ShowKnitOuts
        /// </summary>
        ShowKnitOuts,
        /// <summary>
        /// Property ShowSymbols
        /// </summary>
        ShowSymbols,
        /// <summary>
        /// Property ShowToolTip
        /// </summary>
        ShowToolTip,
        /// <summary>
        /// Property ShowCollapsedPatternRows
        /// </summary>
        ShowCollapsedPatternRows,
        /// <summary>
        /// Deprecated
        /// </summary>
        [Obsolete("Use Layout")]
        LayoutString,
        /// <summary>
        /// Property Layout
        /// </summary>
        Layout
    }
}
