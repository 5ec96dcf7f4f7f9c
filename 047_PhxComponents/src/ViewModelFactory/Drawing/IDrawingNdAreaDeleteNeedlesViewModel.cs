using Phx.Components.Native;
using Phx.Components.Native.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the functionality of the <see cref="DrawingToolKind.NdAreaDeleteNeedles"/> drawing mode.
/// </summary>
/// <remarks>
/// Do not make this a class type, because <see cref="RasterImageView"/> observes this type.
/// </remarks>
public interface IDrawingNdAreaDeleteNeedlesViewModel : IDrawingNdAreaBaseViewModel<IDrawing2DeleteNeedles>
{
    /// <summary>
    /// Gets or sets the horizontal state offset that shows where the state areabegins.
    /// </summary>
    /// <value>
    /// The horizontal state offset that shows where the state areabegins.
    /// </value>
    int HorizontalStateOffset { get; set; }
}
