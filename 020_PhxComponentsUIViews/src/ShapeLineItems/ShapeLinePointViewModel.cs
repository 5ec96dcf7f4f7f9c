using System.Windows;

using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Views.ShapeLineItems;

/// <summary>
/// A point drawn on the shape line details panel - the shown line's start or end point, and the
/// base of its marks and predefined step points - as a dot one stitch wide at the current zoom.
/// </summary>
public class ShapeLinePointViewModel : BindingBase
{
    private Point uiCenterPoint;

    public ShapeLinePointViewModel(Point uiCenterPoint, double zoom)
    {
        this.uiCenterPoint = uiCenterPoint;
        Radius = zoom / 2;
    }

    /// <summary>
    /// Half a stitch at the zoom the point was made with.
    /// </summary>
    public double Radius { get; }

    /// <summary>
    /// The point's position on the drawing panel, in pixels.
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
