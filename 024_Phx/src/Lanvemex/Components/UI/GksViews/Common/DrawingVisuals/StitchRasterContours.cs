using Phx.Components.UI.BasicControls.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

/// <summary>
///     Contains the geometries of the stitch rasters as <see cref="ContourGeometry" />
/// </summary>
internal sealed class StitchRasterContours : ContourGeometriesBase
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="StitchRasterContours" /> class.
    /// </summary>
    /// <param name="zoomValue">the actual zoom value</param>
    /// <param name="zoomRescalingFactor">the relative zoom value based on the reference <see cref="ImageViewZoomController.DefaultZoom" /></param>
    /// <param name="visualOffsetOfDrawingVisuals">the offset by which every element within the visualization needs to be shifted for representation purposes</param>
    /// <param name="rotationAngle">0 / 90 / 180 / -90 based on last know <see cref="UIElement.RenderTransform" /></param>
    /// <param name="stitchRasterContours">the contour geometry collection of the stitch rasters</param>
    internal StitchRasterContours(
        double zoomValue,
        double zoomRescalingFactor,
        Point visualOffsetOfDrawingVisuals,
        int rotationAngle,
        IEnumerable<ContourGeometry> stitchRasterContours) : base(
        zoomValue,
        zoomRescalingFactor,
        visualOffsetOfDrawingVisuals,
        rotationAngle,
        stitchRasterContours)
    {
        // initiates the visualization for the first time
        InitiateDrawing();
    }

    /// <summary>
    ///     to prevent the annoying tooltip display, just hide them
    /// </summary>
    internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        // Keeps the tooltip closed every time it would open, so the raster contours never show
        // one.
        screenTip.IsOpen = false;
    }
}
