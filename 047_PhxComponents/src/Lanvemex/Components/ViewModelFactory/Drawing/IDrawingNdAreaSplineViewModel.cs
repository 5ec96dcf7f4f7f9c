/*
 * Extends the spline drawing area view model with closed and filled flags. All its other settings
 * come from the shared KwLayer, thickness, thickness-adjustment and dot/space option interfaces.
 */
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

public interface IDrawingNdAreaSplineViewModel : IDrawingNdAreaBaseViewModel<IDrawing2Spline>, IKwDrawingViewModel,
    IDrawingOptionKwLayerViewModel, IDrawingOptionThicknessViewModel, IDrawingOptionThicknessAdjustmentViewModel, IDrawingOptionDotSpaceViewModel
{
    bool IsClosed

    {
        get;
        set;
    }

    bool IsFilled

    {
        get;
        set;
    }
}
