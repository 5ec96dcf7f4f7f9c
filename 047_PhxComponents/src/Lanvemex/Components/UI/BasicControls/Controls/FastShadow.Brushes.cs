using System;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.BasicControls.Controls;

public partial class FastShadow
{
    /// <summary>
    /// The nine shadow brushes in the order of the tiles OnRender draws: top-left, top, top-right,
    /// right, bottom-right, bottom, bottom-left, left corner and edge tiles, then the centre. Each
    /// tile is outerRadius (BlurRadius plus the grown corner) thick; its inner part, as wide as the
    /// corner, is the full shadow colour, and its outer BlurRadius fades out. Opacity scales the
    /// colour's alpha (up to 2, doubled). The brushes are frozen, as the cache shares them.
    /// </summary>
    private Brush[] CreateBrushes()
    {
        var corner = CornerRadius + (BlurRadius * 0.2);
        var outerRadius = BlurRadius + corner;
        var solidRatio = outerRadius > 0 ? corner / outerRadius : 1.0;

        var full = Color.Color;
        full.A = (byte)Math.Min(255.0, Math.Max(0.0, full.A * Opacity));
        var clear = full;
        clear.A = 0;

        GradientStopCollection Stops() => new()
        {
            new GradientStop(full, 0.0),
            new GradientStop(full, solidRatio),
            new GradientStop(clear, 1.0)
        };

        // The inner corner of each corner tile is the centre of its fade.
        Brush Corner(double x, double y) => new RadialGradientBrush(Stops())
        {
            Center = new Point(x, y),
            GradientOrigin = new Point(x, y),
            RadiusX = 1.0,
            RadiusY = 1.0
        };

        // Each edge fades from its inner side (start) to its outer side (end).
        Brush Edge(double x1, double y1, double x2, double y2) => new LinearGradientBrush(Stops(), new Point(x1, y1), new Point(x2, y2));

        var brushes = new[]
        {
            Corner(1, 1),
            Edge(0, 1, 0, 0),
            Corner(0, 1),
            Edge(0, 0, 1, 0),
            Corner(0, 0),
            Edge(0, 0, 0, 1),
            Corner(1, 0),
            Edge(1, 0, 0, 0),
            new SolidColorBrush(full)
        };

        foreach (var brush in brushes)
        {
            brush.Freeze();
        }

        return brushes;
    }
}
