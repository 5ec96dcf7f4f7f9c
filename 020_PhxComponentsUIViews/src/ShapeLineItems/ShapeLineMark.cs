using System.Windows;

using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Views.ShapeLineItems;

/// <summary>
/// A shape mark of the shown shape line, placed at its stitch offset from the line's start or end
/// point.
/// </summary>
public class ShapeLineMark : BindingBase
{
    private Point uiCenterPoint;

    public ShapeLineMark(Point uiCenterPoint, double zoom)
    {
        this.uiCenterPoint = uiCenterPoint;
        Radius = zoom / 2;
    }

    /// <summary>
    /// Half a stitch at the zoom the mark was made with.
    /// </summary>
    public double Radius { get; }

    /// <summary>
    /// The mark's position on the drawing panel, in pixels.
    /// </summary>
    public Point UiCenterPoint
    {
        get => uiCenterPoint;
        set
        {
            if (uiCenterPoint == value)
                return;
            uiCenterPoint = value;
            OnAutoPropertyChanged();
        }
    }
}
