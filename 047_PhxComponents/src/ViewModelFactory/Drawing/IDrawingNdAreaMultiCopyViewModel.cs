using Phx.Components.Data;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

using JetBrains.Annotations;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the functionality of the <see cref="DrawingToolKind.NdAreaMultiCopy"/> drawing mode.
/// </summary>
/// <remarks>
/// Do not make this a class type, because <see cref="RasterImageView"/> observes this type.
/// </remarks>
public interface IDrawingNdAreaMultiCopyViewModel : IDrawingNdAreaBaseViewModel<IDrawing2MultiCopy>,
    IDrawingOptionOffsetViewModel
{
    /// <summary>
    /// Gets or sets the optional external start position.
    /// </summary>
    /// <value>
    /// The optional external start position.
    /// </value>
    [CanBeNull]
    Position<int>? ExternalStartPosition { get; set; }

    /// <summary>
    /// Gets or sets the horizontal offset.
    /// </summary>
    /// <value>
    /// The horizontal offset.
    /// </value>
    int HorizontalOffset { get; set; }

    /// <summary>
    /// Gets or sets the preference for insert multicopy search outside the left form border.
    /// </summary>
    bool IsInsertOutsideFormLeft { get; set; }

    /// <summary>
    /// Gets or sets the preference for insert multicopy search outside the right form border.
    /// </summary>
    bool IsInsertOutsideFormRight { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the manual grasper moving occurs.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [manual grasper moving]; otherwise, <c>false</c>.
    /// </value>
    bool IsManualGrasperMoving { get; set; }

    /// <summary>
    /// Gets or sets the number of copies.
    /// </summary>
    /// <value>
    /// The number of copies.
    /// </value>
    int NumberOfCopies { get; set; }

    /// <summary>
    /// Gets or sets the start position.
    /// </summary>
    /// <value>
    /// The start position.
    /// </value>
    Position<int> StartPosition { get; set; }

    /// <summary>
    /// Gets or sets the start position x.
    /// </summary>
    /// <value>
    /// The start position x.
    /// </value>
    int StartPositionX { get; set; }

    /// <summary>
    /// Gets or sets the start position y.
    /// </summary>
    /// <value>
    /// The start position y.
    /// </value>
    int StartPositionY { get; set; }

    /// <summary>
    /// Gets or sets the vertical offset.
    /// </summary>
    /// <value>
    /// The vertical offset.
    /// </value>
    int VerticalOffset { get; set; }
}
