using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the functionality of the <see cref="DrawingToolKind.NdAreaPolygon"/> drawing mode.
/// </summary>
/// <remarks>
/// Do not make this a class type, because <see cref="RasterImageView"/> observes this type.
/// </remarks>
public interface IDrawingNdAreaPolygonViewModel : IDrawingNdAreaBaseViewModel<IDrawing2Polygon>,
    IDrawingOptionThicknessViewModel,
    IDrawingOptionThicknessAdjustmentViewModel,
    IDrawingOptionDotSpaceViewModel,
    IDrawingOptionLineTypeViewModel
{
    /// <summary>
    /// Gets or sets a value indicating whether this instance is closed.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is closed; otherwise, <c>false</c>.
    /// </value>
    bool IsClosed { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is filled.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is filled; otherwise, <c>false</c>.
    /// </value>
    bool IsFilled { get; set; }

    /// <summary>
    /// Gets the screen information text of the current instance.
    /// </summary>
    /// <returns>The screen information text of the current instance.</returns>
    string GetScreenInfoText();
}
