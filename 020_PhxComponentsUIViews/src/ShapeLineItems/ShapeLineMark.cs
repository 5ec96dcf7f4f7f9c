using System.Windows;

namespace Phx.Components.UI.Views.ShapeLineItems;

/// <summary>
/// A shape mark of the shown shape line, placed at its stitch offset from the line's start or end
/// point; drawn like the line's points.
/// </summary>
public class ShapeLineMark : ShapeLinePointViewModel
{
    public ShapeLineMark(Point uiCenterPoint, double zoom)
        : base(uiCenterPoint, zoom)
    {
    }
}
