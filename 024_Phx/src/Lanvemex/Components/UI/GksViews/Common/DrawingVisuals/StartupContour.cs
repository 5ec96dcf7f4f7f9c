using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

/// <summary>
///     Represents the border of the start segment on top of a view element <see cref="StartModule" />
/// </summary>
internal sealed class StartupContour : ContourBase
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="StartupContour" /> class.
    /// </summary>
    /// <param name="zoomValue">the actual zoom value</param>
    /// <param name="zoomRescalingFactor">the relative zoom value based on the reference <see cref="ImageViewZoomController.DefaultZoom" /></param>
    /// <param name="visualOffsetOfDrawingVisuals">the offset by which every element within the visualization needs to be shifted for representation purposes</param>
    /// <param name="rotationAngle">0 / 90 based on last know <see cref="UIElement.RenderTransform" /></param>
    /// <param name="backgroundBrush">the main shape's background <see cref="Brush" /> for the startup contour elements</param>
    /// <param name="contourMainLineViewModels">the contour of the startup is based on the shape's main sublines until the first turn</param>
    internal StartupContour(
        double zoomValue,
        double zoomRescalingFactor,
        Point visualOffsetOfDrawingVisuals,
        int rotationAngle,
        Brush backgroundBrush,
        IEnumerable<MainShapeLineViewModel> contourMainLineViewModels) : base(
        zoomValue,
        zoomRescalingFactor,
        visualOffsetOfDrawingVisuals,
        rotationAngle)
    {
        StandardPenBrush = ColorResource.StandardBlack;
        Background = backgroundBrush;
        Geometry = GeometryHelpers.CreatePolyLineGeometryOfMainLines(contourMainLineViewModels);

        // A single faulty main line marks the whole contour as an error.
        if (contourMainLineViewModels.Any(d => d.IsLineError))
        {
            this.IsError = true;
        }

        // The tooltip reads the main lines through ContourMainLineViewModels, which is only set
        // after this first drawing.
        InitiateDrawing();

        // The sequence is kept as passed and enumerated again later, so a lazy query would run
        // each time.
        ContourMainLineViewModels = contourMainLineViewModels;
    }

    /// <summary>
    ///     If the startup contour has own error, then this flag is set
    /// </summary>
    internal bool IsError
    {
        get;
    }

    private IEnumerable<MainShapeLineViewModel> ContourMainLineViewModels
    {
        get;
    }

    /// <inheritdoc />
    internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        // The fabric piece comes from the first main line; with no lines it is null.
        ToolTipHelper.InitScreenTipOfStartupContour(screenTip, this.ContourMainLineViewModels.FirstOrDefault()?.GksSingleShapeViewModel.SingleShapeDataViewModel.FabricPieceViewModel, IsError);
    }
}
