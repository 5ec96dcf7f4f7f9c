using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the functionality of the <see cref="DrawingToolKind.NdAreaLine"/> drawing mode.
/// </summary>
/// <remarks>
/// Do not make this a class type, because <see cref="RasterImageView"/> observes this type.
/// </remarks>
public interface IDrawingNdAreaLineViewModel : IDrawingNdAreaBaseViewModel<IDrawing2Line>,
    IDrawingOptionThicknessViewModel,
    IDrawingOptionThicknessAdjustmentViewModel,
    IDrawingOptionDotSpaceViewModel,
    IDrawingOptionLineTypeViewModel
{
    /// <summary>
    /// Gets the screen information text of the current instance.
    /// </summary>
    /// <returns>The screen information text of the current instance.</returns>
    string GetScreenInfoText();
}
