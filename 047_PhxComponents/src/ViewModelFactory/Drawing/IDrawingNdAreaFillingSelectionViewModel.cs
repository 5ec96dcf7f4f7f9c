using Phx.Components.Native;
using Phx.Components.Native.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the functionality of the <see cref="DrawingToolKind.NdAreaFillingSelection"/> drawing mode.
/// </summary>
/// <remarks>
/// Do not make this a class type, because <see cref="RasterImageView"/> observes this type.
/// </remarks>
public interface IDrawingNdAreaFillingSelectionViewModel : IDrawingNdAreaBaseViewModel<IDrawing2FillingSelection>
{
    /// <summary>
    /// Gets or sets the horizontal state offset that shows where the state areabegins.
    /// </summary>
    /// <value>
    /// The horizontal state offset that shows where the state areabegins.
    /// </value>
    int HorizontalStateOffset { get; set; }
}
