using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.GksViews.Common.Helpers;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Extensions.UI;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals;

/// <summary>
///     Defines the GaugeRail specific <see cref="DrawingVisualSelectable" />
///     The constructor determines the geometries containing
///     start module beside the start needles and the start needle themselves.
/// </summary>
internal sealed class StartModule : DrawingVisualSelectable
{
    internal StartModule(
        double zoomValue,
        double zoomRescalingFactor,
        Point visualOffsetOfDrawingVisuals,
        int rotationAngle,
        StartModuleViewModel startViewModel) : base(
        zoomValue,
        zoomRescalingFactor,
        visualOffsetOfDrawingVisuals,
        rotationAngle,
        startViewModel)
    {
        this.StartViewModel = startViewModel;

        // standard colors
        StandardFillBrush = CreateStartupContourBrush();

        // standard borders are black
        StandardPenBrush = ColorResource.StandardBlack;

        // Fill for the doubling areas beside the core module; Draw uses it for the second and
        // third child geometry.
        DoublingExceedsBrush = Brushes.DarkGray;

        // determines the geometry
        Geometry = CreateGeometryOnce();

        // initiates the visualization for the first time
        InitiateDrawing();
    }

    internal Brush DoublingExceedsBrush
    {
        get;
        set;
    }

    internal StartModuleViewModel StartViewModel
    {
        get;
        set;
    }

    /// <summary>
    /// Builds a tiled stripe brush: each 5 unit tile holds only the filled left square, so the 5
    /// unit transparent square falls outside the viewport and the fill covers the whole area.
    /// </summary>
    internal static DrawingBrush CreateStartupContourBrush(SolidColorBrush defaultBrush = null)
    {
        // Define the pattern
        DrawingBrush patternBrush = new DrawingBrush();
        DrawingGroup drawingGroup = new DrawingGroup();
        // With no brush passed, the stripes are light gray.
        SolidColorBrush black = defaultBrush ?? Brushes.LightGray;
        SolidColorBrush transparent = Brushes.Transparent;

        // Define a tile
        double tileSize = 5;

        // Add two rectangles side by side (filled and transparent)
        drawingGroup.Children.Add(new GeometryDrawing(
            black, // Fill
            null,  // No border
            new RectangleGeometry(new Rect(0, 0, tileSize, tileSize)) // Left
        ));

        drawingGroup.Children.Add(new GeometryDrawing(
            transparent, // Fill
            null,        // No border
            new RectangleGeometry(new Rect(tileSize, 0, tileSize, tileSize)) // Right
        ));

        // Set the drawing on the DrawingBrush
        patternBrush.Viewport = new Rect(0, 0, tileSize, tileSize); // Matches the size of the tile
        patternBrush.Drawing = drawingGroup;
        // Absolute units keep the tiles at a fixed size in drawing units instead of stretching
        // them to the shape.
        patternBrush.ViewportUnits = BrushMappingMode.Absolute;

        // Define the tiling behavior
        patternBrush.TileMode = TileMode.Tile; // This will repeat the tile

        return patternBrush;
    }

    internal override void Draw(DrawingContext drawingContext, Brush fillBrush, Pen pen)
    {
        if (Geometry is GeometryGroup geometryGroup && geometryGroup.Children.Count > 0)
        {
            // The first child is always the core module when the group has any children; an empty
            // group draws nothing.
            drawingContext.DrawGeometry(fillBrush, pen, geometryGroup.Children[0]);

            // More than one child only ever means both doubling rectangles were added, so children
            // 1 and 2 are present together.
            if (geometryGroup.Children.Count > 1)
            {
                drawingContext.DrawGeometry(DoublingExceedsBrush, pen, geometryGroup.Children[1]);
                drawingContext.DrawGeometry(DoublingExceedsBrush, pen, geometryGroup.Children[2]);
            }
        }
    }

    internal override void InitScreenTip(ScreenTipWithErrorState screenTip)
    {
        ToolTipHelper.InitScreenTipOfStartModule(screenTip, StartViewModel.StartDataRefViewModel);
    }

    /// <summary>
    ///     We do not want to change the fill brush for selection
    /// </summary>
    internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
    {
    }

    private Geometry CreateGeometryOnce()
    {
        // Fixed height of the module band, measured from y = 0.
        int northindicatorHeight = 20;

        GeometryGroup resultGeometryForGaugingRail = new GeometryGroup();

        // The band runs from the x of the last rasterized point of the first body main line to
        // that of the last main line; with no lines or raster points the group stays empty and
        // nothing is drawn.
        SubLineRasterizedInfo? lastRasterizedInfoOfFirstMainLine = StartViewModel.GksSingleShapeViewModel.MainShapeLineViewModelsOfBody.FirstOrDefault()?.RasterizedInfos.LastOrDefault();

        if (lastRasterizedInfoOfFirstMainLine is not null)
        {
            Point topLeft = new Point(lastRasterizedInfoOfFirstMainLine.Position.X, 0);

            SubLineRasterizedInfo? lastRasterizedInfoOfLastMainLine = StartViewModel.GksSingleShapeViewModel.MainShapeLineViewModelsOfBody.LastOrDefault()?.RasterizedInfos.LastOrDefault();

            if (lastRasterizedInfoOfLastMainLine is not null)
            {
                Point bottomRight = new Point(lastRasterizedInfoOfLastMainLine.Position.X, northindicatorHeight);
                RectangleGeometry coreModuleGeometry = new RectangleGeometry(new Rect(topLeft, bottomRight));
                resultGeometryForGaugingRail.Children.Add(coreModuleGeometry);

                if (StartViewModel.StartDataRefViewModel.UseDoubling)
                {
                    // The left doubling strip ends at the module's left edge and has the module's
                    // height; Rect normalizes the corners, so the left and right ends of the band
                    // may come in either order.
                    RectangleGeometry exceedsDoublingGeometryOfLeft = new RectangleGeometry(new Rect(coreModuleGeometry.Rect.Location.SubtractX(StartViewModel.StartDataRefViewModel.DoublingWidthLeft), new Size(StartViewModel.StartDataRefViewModel.DoublingWidthLeft, coreModuleGeometry.Rect.Height)));
                    resultGeometryForGaugingRail.Children.Add(exceedsDoublingGeometryOfLeft);

                    // The right doubling strip starts at the module's top right corner.
                    RectangleGeometry exceedsDoublingGeometryOfRight = new RectangleGeometry(new Rect(coreModuleGeometry.Rect.TopRight, new Size(StartViewModel.StartDataRefViewModel.DoublingWidthRight, coreModuleGeometry.Rect.Height)));
                    resultGeometryForGaugingRail.Children.Add(exceedsDoublingGeometryOfRight);
                }
            }
        }

        return resultGeometryForGaugingRail;
    }
}
