using System.Windows;

using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Views.ShapeLineItems;

/// <summary>
/// The start or the end point of the shown shape line, drawn as a dot one stitch wide at the
/// current zoom.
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
