using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Phx.Components.Data;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// Scale <see cref="IDrawing2" /> to insert drawing elements together with suspended rows if needed.<br />
    /// To create knit-and-ups by default, the <see cref="SuspendingRowsCount" /> is set to 2 at initialization.
    /// </summary>
    [Guid("CEF02D4B-67A7-4EC0-A867-6610FE81EF54")]
    // ReSharper disable once InconsistentNaming
    public interface IDrawing2SuspendInsert : IDrawing2, IDisposable, INotifyPropertyChanged, IKwDrawing2
    {
        /// <summary>
        /// Gets or sets the knit rows count of <see cref="IDrawing2.PreviewPatternElement" />.
        /// </summary>
        ushort KnitRowsCount { get; set; }

        /// <summary>
        /// Gets or sets the new suspending rows count of <see cref="IDrawing2.PreviewPatternElement" />.
        /// </summary>
        ushort SuspendingRowsCount { get; set; }

        /// <summary>
        /// Gets or sets the  additional rows count to insert before or after the new suspending area.
        /// </summary>
        ushort AdditionalRowsCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it is inserted to the top of the pattern.
        /// </summary>
        /// <value>Set to true if it inserted to the top of the pattern otherwise false.</value>
        bool IsInsertToTop { get; set; }

        /// <summary>
        /// Gets the maximum possible additional rows.
        /// </summary>
        ushort MaxPossibleAdditionalRows { get; }

        /// <summary>
        /// Gets or sets the scale fix point.
        /// </summary>
        ScaleFixPointKind ScaleFixPoint { get; set; }

        /// <summary>
        /// Gets the position of the scaled and moved <see cref="IDrawing2.PreviewPatternElement" />.
        /// The position include the <see cref="SuspendingRowsCount" /> and <see cref="AdditionalRowsCount" /> settings.
        /// So we get a rectangle around the new and the suspended area.
        /// </summary>
        Position<int> PositionOfElementWithSuspend { get; }

        /// <summary>
        /// Get or sets the size of the drawing element with <see cref="SuspendingRowsCount" /> and <see cref="AdditionalRowsCount" />  settings.
        /// </summary>
        Dimension<int> SizeOfDrawingElementWithSuspend { get; set; }

        /// <summary>
        /// Gets or sets the mouse position where the mouse down occurs on the originally selected <see cref="IDrawing2.PreviewPatternElement" />.<br />
        /// The value doesn't concern the offset changes of <see cref="ScaleFixPoint" />.
        /// </summary>
        Position<int> SourcePosition { get; set; }
    }
}
