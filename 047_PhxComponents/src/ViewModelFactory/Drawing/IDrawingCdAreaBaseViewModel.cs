using Phx.Components.Data;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the basic functionality for the cam-design-area related drawing ViewModel.
/// Inherits from <see cref="IDrawingBaseViewModel"/>
/// </summary>
/// <remarks>
/// CDAreainfo: Do not make this a class, because Native code does not so.
/// </remarks>
public interface IDrawingCdAreaBaseViewModel : IDrawingBaseViewModel, IKwDrawingViewModel
{
    /// <summary>
    /// Gets the row index of the bottommost scan line that the svg graphics element represented by this instance 
    /// with its <see cref="Drawing"/> touches.
    /// </summary>
    /// <value>
    /// The row index of the bottommost scan line that the svg graphics element represented by this instance 
    /// with its <see cref="Drawing"/> touches.
    /// </value>
    int BoundingBottom { get; }

    /// <summary>
    /// Gets the number of scan lines that the svg graphics element represented by this instance 
    /// with its <see cref="Drawing"/> touches.
    /// </summary>
    /// <value>
    /// The number of scan lines that the svg graphics element represented by this instance 
    /// with its <see cref="Drawing"/> touches.
    /// </value>
    int BoundingHeight { get; }

    /// <summary>
    /// Gets the row index of the topmost scan line that the svg graphics element represented by this instance 
    /// with its <see cref="Drawing"/> touches.
    /// </summary>
    /// <value>
    /// The row index of the topmost scan line that the svg graphics element represented by this instance 
    /// with its <see cref="Drawing"/> touches.
    /// </value>
    int BoundingTop { get; }

    /// <summary>
    /// Gets the kind of cloud of points.
    /// </summary>
    /// <value>
    /// The kind of cloud of points.
    /// </value>
    /// <remarks>
    /// Search-Drawings are always using the cloud of points of the <see cref="CloudEffectKind.Border"/>.
    /// </remarks>
    CloudEffectKind CloudKind { get; }

    /// <summary>
    /// Gets the current cam-design-area related <see cref="IDrawing2CdAreaBase"/> instance.
    /// </summary>
    IDrawing2CdAreaBase Drawing { get; }

    /// <summary>
    /// Gets the <see cref="PositionOfCdArea"/>s of the graspers.
    /// </summary>
    /// <value>
    /// The <see cref="PositionOfCdArea"/>s of the graspers.
    /// </value>
    /// <remarks>
    /// <see cref="PositionOfCdArea"/>s can be translated into its <see cref="PositionOfCdArea.PixelPosition"/>s.
    /// </remarks>
    IReadOnlyList<PositionOfCdArea> Graspers { get; }

    /// <summary>
    /// Gets or sets the expected visible <see cref="RasterImageControlDataKind"/> borders
    /// which are considered when displaying the layer.
    /// </summary>
    IReadOnlyList<RasterImageControlDataKind> VisibleControlDataKinds
    {
        // Returns a read-only list, so a caller cannot add or remove border kinds in place. To
        // change which borders are considered, build a new list and assign it through the setter.
        get;
        // Assigning a new list is the only way to change which control data borders are considered
        // when the layer is displayed. Mutating an instance obtained from the getter is not
        // possible through this contract.
        set;
    }

    /// <summary>
    /// Sets the <paramref name="position"/> of the end grasper.
    /// </summary>
    /// <param name="position">The new position of the grasper to be set with.</param>
    void SetEndGrasper(PositionOfCdArea position);

    /// <summary>
    /// Sets the <paramref name="position"/> of the move grasper.
    /// </summary>
    /// <param name="position">The new position of the grasper to be set with.</param>
    void SetMoveGrasper(PositionOfCdArea position);

    /// <summary>
    /// Sets the <paramref name="position"/> of the start grasper.
    /// </summary>
    /// <param name="position">The new position of the grasper to be set with.</param>
    void SetStartGrasper(PositionOfCdArea position);
}

/// <summary>
/// Provides the basic functionality for the cam-design-area related drawing ViewModel.
/// Inherits from <see cref="IDrawingCdAreaBaseViewModel"/>
/// </summary>
/// <remarks>
/// <para>
/// <see cref="IDrawingCdAreaBaseViewModel"/>: Do not make this a class, because Native code does not so.
/// </para>
/// <para>
/// <see cref="IDrawingCdAreaBaseViewModel{T}"/>: Be aware that this interface type is expected in connections
/// to <see cref="T:Phx.Vision.DocumentWindow.MachineOperating.SliderDrawingDisplayDisplayChannelBase`2"/> instances.
/// </para>
/// </remarks>
/// <typeparam name="T">
///   The type of the mandatory <see cref="Drawing"/> instance. Must inherit from <see cref="IDrawing2CdAreaBase"/>.
/// </typeparam>
public interface IDrawingCdAreaBaseViewModel<T> : IDrawingCdAreaBaseViewModel
    where T : IDrawing2CdAreaBase
{
    /// <summary>
    /// Gets the current cam-design-area related <see cref="IDrawing2CdAreaBase"/> instance.
    /// </summary>
    new T Drawing { get; }
}
