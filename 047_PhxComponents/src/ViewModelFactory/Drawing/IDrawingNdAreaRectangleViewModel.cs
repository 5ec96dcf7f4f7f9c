using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the functionality of the <see cref="DrawingToolKind.NdAreaRectangle"/> drawing mode.
/// </summary>
/// <remarks>
/// Do not make this a class type, because <see cref="RasterImageView"/> observes this type.
/// </remarks>
public interface IDrawingNdAreaRectangleViewModel : IDrawingNdAreaBaseViewModel<IDrawing2Rectangle>,
    IDrawingOptionThicknessViewModel,
    IDrawingOptionOffsetViewModel,
    IDrawingOptionStartOnViewModel,
    IDrawingScaleFactorYViewModel
{
    /// <summary>
    /// Gets or sets a value indicating whether this instance is filled.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is filled; otherwise, <c>false</c>.
    /// </value>
    bool IsFilled { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is square.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is square; otherwise, <c>false</c>.
    /// </value>
    bool IsSquare { get; set; }
}
