using Phx.Components.Native;
using Phx.Components.Native.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing;

/// <summary>
/// Provides the functionality of the <see cref="DrawingToolKind.NdAreaInsertRows"/> drawing mode.
/// </summary>
/// <remarks>
/// Do not make this a class type, because <see cref="RasterImageView"/> observes this type.
/// </remarks>
public interface IDrawingNdAreaInsertRowsViewModel : IDrawingNdAreaBaseViewModel<IDrawing2InsertRows>
{
    /// <summary>
    /// Gets or sets Mode of copy.
    /// </summary>
    /// <value>
    /// Mode of copy.
    /// </value>
    CopyModeKind CopyMode { get; set; }

    /// <summary>
    /// Gets or sets the NumberOfCopies rows.
    /// </summary>
    /// <value>
    /// The NumberOfCopies rows.
    /// </value>
    ushort InsertCount { get; set; }

    /// <summary>
    /// Gets or sets the InsertDirection.
    /// </summary>
    /// <value>
    /// The InsertDirection.
    /// </value>
    InsertDirectionVerticalKind InsertDirection { get; set; }

    /// <summary>
    /// Gets or sets the insert mode.
    /// </summary>
    /// <value>
    /// The insert mode.
    /// </value>
    InsertModeKind InsertMode { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether copy control-data to be included.
    /// </summary>
    /// <value>
    ///   <c>true</c> if we insert with copy of control date; otherwise, <c>false</c>.
    /// </value>
    bool IsCopyControlData { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether copy need-data to be included.
    /// </summary>
    /// <value>
    ///   <c>true</c> if with need-data; otherwise, <c>false</c>.
    /// </value>
    bool IsCopyNeedleData { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether copy was duplicated.
    /// </summary>
    /// <value>
    ///   <c>true</c> if it was duplicate; otherwise, <c>false</c>.
    /// </value>
    bool IsDuplicate { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether insertion of drawing attributes is taking place.
    /// </summary>
    /// <value>
    ///   <c>true</c> if insertion of drawing attributes; otherwise, <c>false</c>.
    /// </value>
    bool IsInsertDrawingAttributes { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether insert with empty rows.
    /// </summary>
    /// <value>
    ///   <c>true</c> if insert with empty rows; otherwise, <c>false</c>.
    /// </value>
    bool IsInsertEmpty { get; set; }
}
