using Phx.Components.Business;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the functionality of the <see cref="DrawingToolKind.NdAreaFillingLine"/> drawing mode.
/// </summary>
/// <remarks>
/// Do not make this a class type, because <see cref="RasterImageView"/> observes this type.
/// </remarks>
public interface IDrawingNdAreaFillingLineViewModel : IDrawingNdAreaBaseViewModel<IDrawing2FillingLine>,
    IDrawingOptionCommonSearchViewModel
{
    /// <summary>
    /// Gets or sets the background mode.
    /// </summary>
    /// <value>
    /// The background mode.
    /// </value>
    /// <remarks>
    /// This setting is useful to search drawing over holding points of non-interests
    /// (e.g. holes, needles to be removed).
    /// </remarks>
    DisplayBackgroundType BackgroundMode { get; set; }

    /// <summary>
    /// Gets or sets the direction of search for pixel colors below the background mode definition.
    /// </summary>
    /// <value>
    /// The direction of search for pixel colors below the background mode definition.
    /// </value>
    SearchDirectionType SearchDirection { get; set; }

    /// <summary>
    /// Gets or sets the horizontal state offset that shows where the state areabegins.
    /// </summary>
    /// <value>
    /// The horizontal state offset that shows where the state areabegins.
    /// </value>
    int HorizontalStateOffset { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is drawing over holding points or not (racking).
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is drawing over holding points or not (racking) otherwise, <c>false</c>.
    /// </value>
    bool IsRackingMode { get; set; }
}
