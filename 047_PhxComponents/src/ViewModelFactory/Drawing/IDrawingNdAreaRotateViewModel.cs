using Phx.Components.Data;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;

using JetBrains.Annotations;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the functionality of the <see cref="DrawingToolKind.NdAreaRotate"/> drawing mode.
/// </summary>
/// <remarks>
/// Do not make this a class type, because <see cref="RasterImageView"/> observes this type.
/// </remarks>
public interface IDrawingNdAreaRotateViewModel : IDrawingNdAreaBaseViewModel<IDrawing2Rotate>
{
    /// <summary>
    /// Gets or sets the angle.
    /// </summary>
    /// <value>
    /// The angle.
    /// </value>
    int Angle { get; set; }

    /// <summary>
    /// Gets or sets the optional external start position as a re-selection reference.
    /// </summary>
    /// <value>
    /// The optional external start position.
    /// </value>
    [CanBeNull]
    Position<int>? ExternalStartPosition { get; set; }

    /// <summary>
    /// Gets or sets the height of rotated drawing element.
    /// </summary>
    /// <value>
    /// The height of rotated drawing element.
    /// </value>
    int HeightOfRotatedDrawingElement { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether fixed angle or not.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [fixed angle]; otherwise, <c>false</c>.
    /// </value>
    bool IsFixedAngle { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is rotation active.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is rotation active; otherwise, <c>false</c>.
    /// </value>
    bool IsRotationActive { get; set; }

    /// <summary>
    /// Gets the position of rotated element.
    /// </summary>
    /// <value>
    /// The position of rotated element.
    /// </value>
    Position<int> PositionOfRotatedElement { get; }

    /// <summary>
    /// Gets the position of rotated element x.
    /// </summary>
    /// <value>
    /// The position of rotated element x.
    /// </value>
    int PositionOfRotatedElementX { get; }

    /// <summary>
    /// Gets the position of rotated element y.
    /// </summary>
    /// <value>
    /// The position of rotated element y.
    /// </value>
    int PositionOfRotatedElementY { get; }

    /// <summary>
    /// Gets or sets the size of rotated drawing element.
    /// </summary>
    /// <value>
    /// The size of rotated drawing element.
    /// </value>
    Dimension<int> SizeOfRotatedDrawingElement { get; set; }

    /// <summary>
    /// Gets or sets the source position.
    /// </summary>
    /// <value>
    /// The source position.
    /// </value>
    Position<int> SourcePosition { get; set; }

    /// <summary>
    /// Gets or sets the source position x.
    /// </summary>
    /// <value>
    /// The source position x.
    /// </value>
    int SourcePositionX { get; set; }

    /// <summary>
    /// Gets or sets the source position y.
    /// </summary>
    /// <value>
    /// The source position y.
    /// </value>
    int SourcePositionY { get; set; }

    /// <summary>
    /// Gets or sets the size of the step.
    /// </summary>
    /// <value>
    /// The size of the step.
    /// </value>
    int StepSize { get; set; }

    /// <summary>
    /// Gets or sets the width of rotated drawing element.
    /// </summary>
    /// <value>
    /// The width of rotated drawing element.
    /// </value>
    int WidthOfRotatedDrawingElement { get; set; }
}
