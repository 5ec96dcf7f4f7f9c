using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;

using JetBrains.Annotations;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the functionality of the <see cref="DrawingToolKind.NdAreaRotateSelection"/> drawing mode.
/// </summary>
/// <remarks>
/// Do not make this a class type, because <see cref="RasterImageView"/> observes this type.
/// </remarks>
public interface IDrawingNdAreaRotateSelectionViewModel : IDrawingNdAreaBaseViewModel<IDrawing2RotateSelection>
{
    /// <summary>
    /// Gets or sets the angle.
    /// </summary>
    /// <value>
    /// The angle.
    /// </value>
    int Angle { get; set; }

    /// <summary>
    /// Gets or sets the document window serialization identifier in case of drawing load from existing document.
    /// </summary>
    /// <value>
    /// The document window serialization identifier.
    /// </value>
    Guid DocumentWindowSerializationId { get; set; }

    /// <summary>
    /// Gets or sets the optional external start position as a re-selection reference.
    /// </summary>
    /// <value>
    /// The optional external start position.
    /// </value>
    [CanBeNull]
    Position<int>? ExternalStartPosition { get; set; }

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
    /// Gets or sets the selection area.
    /// </summary>
    /// <value>
    /// The selection area.
    /// </value>
    IPatternElementData? SelectionArea { get; set; }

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
}
