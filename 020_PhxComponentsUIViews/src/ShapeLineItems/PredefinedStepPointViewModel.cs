using System.Windows;

namespace Phx.Components.UI.Views.ShapeLineItems;

/// <summary>
/// A base point of a predefined curve. RatioPoint is the stored value (percent of the line's box
/// without the bind-off, Y upwards); UiCenterPoint is where the view draws it.
/// </summary>
public class PredefinedStepPointViewModel : ShapeLinePointViewModel
{
    public PredefinedStepPointViewModel(ShapeLineDetailsViewModel shapeLineDetailsViewModel, Point uiCenterPoint, double zoom)
        : base(uiCenterPoint, zoom)
    {
        ShapeLineDetailsViewModel = shapeLineDetailsViewModel;
    }

    public ShapeLineDetailsViewModel ShapeLineDetailsViewModel { get; }

    public Point RatioPoint { get; set; }
}
