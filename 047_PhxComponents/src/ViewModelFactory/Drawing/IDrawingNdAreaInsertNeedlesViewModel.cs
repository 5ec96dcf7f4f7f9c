using Phx.Components.Native;
using Phx.Components.Native.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the functionality of the <see cref="DrawingToolKind.NdAreaInsertNeedles"/> drawing mode.
/// </summary>
/// <remarks>
/// Do not make this a class type, because <see cref="RasterImageView"/> observes this type.
/// </remarks>
public interface IDrawingNdAreaInsertNeedlesViewModel : IDrawingNdAreaBaseViewModel<IDrawing2InsertNeedles>
{
    /// <summary>
    /// Gets or sets Mode of the copy.
    /// </summary>
    /// <value>
    /// Mode of copy.
    /// </value>
    CopyModeKind CopyMode { get; set; }

    /// <summary>
    /// Gets or sets the horizontal state offset that shows where the state areabegins.
    /// </summary>
    /// <value>
    /// The horizontal state offset that shows where the state areabegins.
    /// </value>
    int HorizontalStateOffset { get; set; }

    /// <summary>
    /// Gets or sets the NumberOfCopies needles.
    /// </summary>
    /// <value>
    /// The NumberOfCopies needles.
    /// </value>
    ushort InsertCount { get; set; }

    /// <summary>
    /// Gets or sets the InsertDirection.
    /// </summary>
    /// <value>
    /// The InsertDirection.
    /// </value>
    InsertDirectionHorizontalKind InsertDirection { get; set; }

    /// <summary>
    /// Gets or sets the insert mode.
    /// </summary>
    /// <value>
    /// The insert mode.
    /// </value>
    InsertModeKind InsertMode { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether copy needle data should be inserted.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [copy needle data]; otherwise, <c>false</c>.
    /// </value>
    /// <remarks>
    /// Checkbox in panelUC_InsertNeedlesAreaOptions.
    /// </remarks>
    bool IsCopyNeedleData { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is duplicate.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is duplicate; otherwise, <c>false</c>.
    /// </value>
    bool IsDuplicate { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is insert drawing attributes.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is insert drawing attributes; otherwise, <c>false</c>.
    /// </value>
    bool IsInsertDrawingAttributes { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is insert empty.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is insert empty; otherwise, <c>false</c>.
    /// </value>
    bool IsInsertEmpty { get; set; }
}
