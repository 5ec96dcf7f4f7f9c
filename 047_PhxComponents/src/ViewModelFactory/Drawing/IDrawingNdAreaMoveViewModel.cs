using System.Windows;

using Phx.Components.Data;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the functionality of the <see cref="DrawingToolKind.NdAreaMove"/> drawing mode.
/// </summary>
/// <remarks>
/// Do not make this a class type, because <see cref="RasterImageView"/> observes this type.
/// </remarks>
public interface IDrawingNdAreaMoveViewModel : IDrawingNdAreaBaseViewModel<IDrawing2Move>
{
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
    /// Gets or sets the destination position.
    /// </summary>
    /// <value>
    /// The destination position.
    /// </value>
    Position<int> DestinationPosition { get; set; }

    /// <summary>
    /// Gets or sets the destination position x.
    /// </summary>
    /// <value>
    /// The destination position x.
    /// </value>
    int DestinationPositionX { get; set; }

    /// <summary>
    /// Gets or sets the destination position y.
    /// </summary>
    /// <value>
    /// The destination position y.
    /// </value>
    int DestinationPositionY { get; set; }

    /// <summary>
    /// Gets or sets the source dimension.
    /// </summary>
    /// <value>
    /// The source dimension.
    /// </value>
    Dimension<int> SourceDimension { get; }

    /// <summary>
    /// Gets the height of source dimension.
    /// </summary>
    /// <value>
    /// The height of source dimension.
    /// </value>
    int HeightOfSourceDimension { get; }

    /// <summary>
    /// Gets the width of source dimension.
    /// </summary>
    /// <value>
    /// The width of source dimension.
    /// </value>
    int WidthOfSourceDimension { get; }

    /// <summary>
    /// Gets or sets the move mode.
    /// </summary>
    /// <value>
    /// The move mode.
    /// </value>
    MoveModeKind MoveMode { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we should clear the source area after moving everything to the destination.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [do clear source]; otherwise, <c>false</c>.
    /// </value>
    bool DoClearSource { get; set; }

    /// <summary>
    /// Gets or sets the move range.
    /// </summary>
    /// <value>
    /// The move range.
    /// </value>
    MoveRangeKindUi MoveRangeUi { get; set; }


    /// <summary>
    /// Gets or sets the move rangeUi for calculation.
    /// </summary>
    /// <value>
    /// The move range.
    /// </value>
    MoveRangeKindCalculation MoveRangeCalculation { get; set; }

    /// <summary>
    /// Gets or sets if only formdata should be moved.
    /// </summary>
    /// <value>
    /// If yes or not.
    /// </value>
    bool IsMovingOnlyFormData { get; set; }
    
    /// <summary>
    /// Gets or sets the cloud of points to be moved.
    /// </summary>
    /// <value>
    /// The cloud of points to be moved.
    /// </value>
    Position<int>[] CloudOfPointsToMove { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the move mode is insert.
    /// </summary>
    /// <value>
    ///   <c>true</c> if the move mode is insert; otherwise, <c>false</c>.
    /// </value>
    public bool IsMoveModeInsert { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether show pixel at move border outside the form
    /// </summary>
    public bool IsShowRacking { get; set; }
}
