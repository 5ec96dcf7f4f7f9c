using System.Windows;

using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.Views.ShapeLineItems;

/// <summary>
/// A base point of a predefined curve. RatioPoint is the stored value (percent of the line's box
/// without the bind-off, Y upwards); UiCenterPoint is where the view draws it.
/// </summary>
public class PredefinedStepPointViewModel : BindingBase
{
    private Point uiCenterPoint;

    public PredefinedStepPointViewModel(ShapeLineDetailsViewModel shapeLineDetailsViewModel, Point uiCenterPoint, double zoom)
    {
        ShapeLineDetailsViewModel = shapeLineDetailsViewModel;
        this.uiCenterPoint = uiCenterPoint;
        Radius = zoom / 2;
    }

    public ShapeLineDetailsViewModel ShapeLineDetailsViewModel { get; }

    /// <summary>
    /// Half a stitch at the zoom the point was made with.
    /// </summary>
    public double Radius { get; }

    public Point RatioPoint { get; set; }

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
