using System.Windows;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the basic functionality for the needle-bar-area related drawing ViewModel.
/// Inherits from <see cref="IDrawingBaseViewModel"/>
/// </summary>
/// <remarks>
/// CDAreainfo: Do not make this a class, because Native code does not so.
/// </remarks>
public interface IDrawingNdAreaBaseViewModel : IDrawingBaseViewModel, IKwDrawingViewModel, IDrawingOptionKwLayerViewModel
{
    /// <summary>
    /// Gets the calculated cloud of points for the underlying <see cref="Drawing"/> instance.
    /// </summary>
    /// <value>
    /// The calculated cloud of points for the underlying <see cref="Drawing"/> instance.
    /// </value>
    ICloudOfPointsInformation CloudOfPoints { get; }

    /// <summary>
    /// Gets the number of drawing elements that this drawing method represents.
    /// </summary>
    /// <value>
    /// The number of drawing elements that this drawing method represents.
    /// </value>
    int CountOfDrawingElements { get; }

    /// <summary>
    /// Gets the number of hit test results of the cloud of points calculated in the previous operation.
    /// </summary>
    /// <value>
    /// The number of hit test results of the cloud of points calculated in the previous operation.
    /// </value>
    int CountOfHitPoints { get; }

    /// <summary>
    /// Gets or sets the design view display mode.
    /// </summary>
    /// <value>
    /// The design view display mode.
    /// </value>
    RasterImageDesignViewMode DesignViewMode { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the show form symbols mode is active.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [show form symbols mode]; otherwise, <c>false</c>.
    /// </value>
    bool ShowFormSymbolsMode { get; set; }

    /// <summary>
    /// Gets or sets the expected visible <see cref="RasterImageControlDataKind"/> borders
    /// which are considered when displaying the layer.
    /// </summary>
    IReadOnlyList<RasterImageControlDataKind> VisibleControlDataKinds
    {
        // Declared with the same name and type as on the cam-design-area base, but neither
        // interface inherits it from the other. A class implementing both gets one member for both
        // contracts unless it implements them explicitly. The list is read-only, so callers cannot
        // edit it in place.
        get;
        // Replace the whole list to change which borders are considered when the layer is
        // displayed. This matches the cam-design-area contract, so code handling both kinds of
        // drawing can assign it the same way.
        set;
    }

    /// <summary>
    /// Gets the <see cref="IDrawing2"/> represented by this instance.
    /// </summary>
    /// <value>
    /// The <see cref="IDrawing2"/> represented by this instance.
    /// </value>
    IDrawing2 Drawing { get; }

    /// <summary>
    /// Gets or sets the non grasper drag offset.
    /// </summary>
    /// <value>
    /// The non grasper drag offset.
    /// </value>
    Position<int> DrawingDragOffsetInRowColumns { get; set; }

    /// <summary>
    /// Gets or sets the edging mode.
    /// </summary>
    /// <value>
    /// The edging mode.
    /// </value>
    EdgingType EdgingMode { get; set; }

    /// <summary>
    /// Gets the first grasper in grasper list.
    /// </summary>
    /// <value>
    /// The first grasper in grasper list.
    /// </value>
    Position<int> FirstGrasper { get; }

    /// <summary>
    /// Gets the graspers as a list.
    /// </summary>
    /// <value>
    /// The graspers as a list.
    /// </value>
    IReadOnlyList<Position<int>> Graspers { get; }

    /// <summary>
    /// Gets a value indicating whether [has fixed number of graspers].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [has fixed number of graspers]; otherwise, <c>false</c>.
    /// </value>
    bool HasFixedNumberOfGraspers { get; }

    /// <summary>
    /// Gets the result rectangle of the last hit test function call.
    /// </summary>
    /// <value>
    /// The result rectangle of the last hit test function call.
    /// </value>
    Int32Rect HitPointsBoundingRectangle { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the move by drag is active.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [drag move]; otherwise, <c>false</c>.
    /// </value>
    bool IsDragMoveActive { get; set; }

    /// <summary>
    /// Gets a value indicating whether this instance involved by user.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance involved by user; otherwise, <c>false</c>.
    /// </value>
    bool IsInvolvedUser { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the last grasper is the result of <see cref="AddTemporaryGrasper"/>.
    /// </summary>
    /// <value>
    /// if set to <c>true</c> then last grasper is the result of <see cref="AddTemporaryGrasper"/>.
    /// </value>
    /// <remarks>
    /// Value <c>true</c> is used to dertermine that a drawing tool with initial grasper has now received its second grasper and
    /// has complete functional data now. The value <c>false</c> is used when mouse is moved across drawing canvas as an indicator
    /// that last grasper view item should follow cursor position.
    /// </remarks>
    bool IsLastGrasperTheTemporaryGrasper { get; set; }

    /// <summary>
    /// Gets the last grasper in grasper list.
    /// </summary>
    /// <value>
    /// The last grasper in grasper list.
    /// </value>
    Position<int> LastGrasper { get; }

    /// <summary>
    /// Gets the maximum graspers.
    /// A drawing can have a theoretical infinite number of graspers.
    /// </summary>
    /// <value>
    /// The maximum graspers.
    /// A drawing can have a theoretical infinite number of graspers.
    /// </value>
    /// <remarks>
    /// An application will switch of hardware-overlay since this limitation is reached.
    /// </remarks>
    int MaxGraspers { get; }

    /// <summary>
    /// Gets or sets the prose style text description of this drawing ViewModel instance.
    /// </summary>
    /// <value>
    /// The prose style text description of this drawing ViewModel instance.
    /// </value>
    string TextDescription { get; }

    /// <summary>
    /// Adds a new grasper to the last position in grasper list.
    /// </summary>
    /// <param name="position">The position of the item to be added to the list.</param>
    /// <exception cref="ArgumentNullException"><paramref name="position"/> is <c>null</c>.</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="position"/> is outside the CDFreemove range.</exception>
    /// <returns>
    /// A value determining whether the added grasper was a <see cref="GrasperStartKind.FirstPosition"/> (result is
    /// <c>false</c>) or a <see cref="GrasperStartKind.NewDrawing"/> (result is <c>true</c>) of the underlying <see cref="Drawing"/>.
    /// </returns>
    bool AddGrasper(ref Position<int> position);

    /// <summary>
    /// Adds a collection of new graspers to the last position in grasper list.
    /// </summary>
    /// <param name="positions">The collection of <see cref="Position{T}"/>s to be added to the list.</param>
    /// <exception cref="ArgumentNullException"><paramref name="positions"/> is <c>null</c>.</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="positions"/> is outside the CDFreemove range.</exception>
    void AddGraspers(IEnumerable<Position<int>> positions);

    /// <summary>
    /// Adds a temporary grasper to the last position in grasper list.
    /// </summary>
    /// <param name="position">The position of the item to be added to the list.</param>
    /// <returns>
    /// A value determining whether the added temporary grasper was a <see cref="GrasperStartKind.FirstPosition"/> (result is
    /// <c>false</c>) or a <see cref="GrasperStartKind.NewDrawing"/> (result is <c>true</c>) of the underlying <see cref="Drawing"/>.
    /// </returns>
    /// <exception cref="ArgumentNullException"><paramref name="position"/> is <c>null</c>.</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="position"/> is outside the CDFreemove range.</exception>
    /// <remarks>
    /// It slows down methods that call this method in a loop to call this method after <see cref="BeginInit"/>
    /// started grouping and before <see cref="EndInit"/> completed grouping. Use methods <see cref="BeginInit"/> and
    /// <see cref="EndInit"/> if this method is used within a loop.
    /// </remarks>
    bool AddTemporaryGrasper(ref Position<int> position);

    /// <summary>
    /// Notifies, that a "group of operations" has started.
    /// </summary>
    void BeginInit();

    /// <summary>
    /// Determines whether this instance can reset default options.
    /// </summary>
    /// <returns><c>true</c> if this instance can reset default options; otherwise, <c>false</c>.</returns>
    bool CanResetDefaultOptions();

    /// <summary>
    /// Notifies, that a "group of operations" has completed.
    /// </summary>
    void EndInit();

    /// <summary>
    /// Gets a value indicating whether options are different. It is important to use this method after
    /// done with all drawing, otherwise result may not be as expected.
    /// </summary>
    /// <returns><c>true</c> if this instance has nondefault settings; otherwise, <c>false</c>.</returns>
    bool GetIsNotDefaultSettings();

    /// <summary>
    /// Moves the grasper from its current location to its new <paramref name="position"/> within grasper
    /// list while respecting all drawing settings.
    /// </summary>
    /// <param name="grasperIndex">Index of grasper.</param>
    /// <param name="position">The new position of the item to be moved.</param>
    /// <returns>
    /// True if the new position is forcing a redraw, otherwise false (e.g. holding the mouse button down at anchor line will not
    /// force any redraw of the current content until moved to any direction far enough to stitch to another scan line).
    /// </returns>
    /// <exception cref="ArgumentNullException"><paramref name="position"/> is <c>null</c>.</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="position"/> is outside the CDFreemove range.</exception>
    bool MoveGrasper(int grasperIndex, ref Position<int> position);

    /// <summary>
    /// Moves the internal position of the grasper by the specified <paramref name="offsetX" /> and <paramref name="offsetY" /> values.
    /// </summary>
    /// <param name="offsetX">The amount of horizontal movement, e.g. in needles.</param>
    /// <param name="offsetY">The amount of vertical movement, e.g. in rows.</param>
    /// <returns>
    /// True if the new position is forcing a redraw, otherwise false (e.g. holding the mouse button down at anchor line will not
    /// force any redraw of the current content until moved to any direction far enough to stitch to another scan line).
    /// </returns>
    /// <remarks>
    /// It is probably more safety to use this method when moving the complete drawing by offset values rather than by drawing viewmodel instance methods
    /// <see cref="BeginInit"/>/<see cref="EndInit"/> pair and a call to <see cref="ResetOptions"/> method.
    /// </remarks>
    bool MoveHitSpansAndGraspers(int offsetX, int offsetY);

    /// <summary>
    /// Resets the drawing viewmodel instance options to default.
    /// </summary>
    /// <remarks>
    /// Call <see cref="SaveOptions"/> in order to create an undoable situation of the "drawing history".
    /// </remarks>
    void ResetOptions();

    /// <summary>
    /// Saves the drawing viewmodel instance options with recently drawn drawing settings.
    /// </summary>
    /// <remarks>
    /// Please be aware that this method will add a drawing option as the last item to a list of available ones.
    /// Therefore, so-called re-do features will be cleared.
    /// </remarks>
    void SaveOptions();
}

/// <summary>
/// Provides the basic functionality for the needle-bar-area related drawing ViewModel.
/// Inherits from <see cref="IDrawingNdAreaBaseViewModel"/>
/// </summary>
/// <typeparam name="T">The type of drawing content the drawing ViewModel abstracts.</typeparam>
public interface IDrawingNdAreaBaseViewModel<T> : IDrawingNdAreaBaseViewModel
    where T : IDrawing2
{
    /// <summary>
    /// Gets the <typeparamref name="T"/> represented by this instance.
    /// </summary>
    /// <value>
    /// The <typeparamref name="T"/> represented by this instance.
    /// </value>
    new T Drawing { get; }
}
