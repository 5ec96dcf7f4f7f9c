namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;

using System.Windows;
using System.Windows.Media;
using RasterViews.Common.VisualHosts;
using ViewModelFactory.Drawing;

/// <summary>
/// Insert drawing tool base class.
/// </summary>
public abstract class InsertDrawingToolVisualBase : DeleteInsertDrawingToolVisualBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="InsertDrawingToolVisualBase"/> class.
    /// </summary>
    /// <param name="visualHostBase">The visual host base.</param>
    /// <param name="zoomValue">The zoom value.</param>
    /// <param name="drawingBusinessNdAreaViewModel">The drawing view model.</param>
    /// <exception cref="System.ArgumentNullException">visualHostBase</exception>
    /// <exception cref="System.ArgumentOutOfRangeException">zoomValue - Zoom value must be greater than 0</exception>
    protected InsertDrawingToolVisualBase(VisualHostBase visualHostBase, double zoomValue, IDrawingNdAreaBaseViewModel drawingBusinessNdAreaViewModel)
        : base(visualHostBase, zoomValue, drawingBusinessNdAreaViewModel)
    {
        // set default pens
        StandardPenBrush = Brushes.Green;
        // The hatch is drawn over green with alpha 0x20 (about 12% opacity).
        StandardFillBrush = CreateFillBrush((SolidColorBrush)new BrushConverter().ConvertFrom("#2000FF00"));
    }

    // Define a DrawingBrush with a diagonal grid pattern
    internal static DrawingBrush CreateFillBrush(SolidColorBrush gridBrush)
    {
        // Builds a 16 by 16 tile: a tinted background crossed by two 0.5-wide diagonals, repeated
        // across the band.
        var drawingBrush = new DrawingBrush();
        SolidColorBrush backgroundColor = gridBrush;
        // Freezing the caller's brush makes it read-only, and the caller's instance is frozen as
        // well.
        backgroundColor.Freeze();

        // Create DrawingGroup for layered drawings
        var drawingGroup = new DrawingGroup();

        // Background color drawing
        drawingGroup.Children.Add(
            new GeometryDrawing(
                backgroundColor,
                null,
                new RectangleGeometry(new Rect(new Point(0, 0), new Size(16, 16)))));

        // Diagonal lines (thickness 0.5)
        var yellowDiagonalPen = new Pen(Brushes.GreenYellow, 0.5);

        // Draws the rising diagonal from bottom-left to top-right.
        drawingGroup.Children.Add(
            new GeometryDrawing(
                null,
                yellowDiagonalPen,
                new LineGeometry(new Point(0, 16), new Point(16, 0))));

        var yellowStraightPen = new Pen(Brushes.GreenYellow, 0.5);

        // Draws the falling diagonal from top-left to bottom-right, so the two diagonals form an X
        // in each tile.
        drawingGroup.Children.Add(
            new GeometryDrawing(
                null,
                yellowStraightPen,
                new LineGeometry(new Point(0, 0), new Point(16, 16))));

        // Apply the drawing group to the DrawingBrush
        drawingBrush.Drawing = drawingGroup;

        // Configure the DrawingBrush to tile
        drawingBrush.Viewport = new Rect(default, new Point(16, 16));
        // Absolute units keep each tile at 16 device-independent units, whatever the band's size.
        drawingBrush.ViewportUnits = BrushMappingMode.Absolute;

        // own tile mode
        drawingBrush.TileMode = TileMode.Tile;

        // Freeze the brush
        drawingBrush.Freeze();

        // The brush is frozen, so one instance can be shared across visuals.
        return drawingBrush;
    }
}
