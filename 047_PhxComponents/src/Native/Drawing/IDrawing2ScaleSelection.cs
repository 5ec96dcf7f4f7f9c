using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    ///     The <see cref="IDrawing2ScaleSelection" /> shows a scaling tool on mouse pressed.
    ///     You can draw a scaling grasper on the selection. With horizontal distance between first and second mouse position we can scale X direction. The same for Y direction.
    ///     The scale factors for X and Y are available with <see cref="ScaleXY"/>.
    /// </summary>
    [Guid("136CB8C8-02D0-4ACA-B995-A1F54EFF433E")]
    // ReSharper disable once InconsistentNaming
    public interface IDrawing2ScaleSelection : IDrawing2, IDisposable, INotifyPropertyChanged, IKwDrawing2
    {
        /// <summary>
        /// Gets or sets a value indicating whether X and Y should be changed with the same factor.
        /// </summary>
        bool IsKeepRatio { get; set; }

        /// <summary>
        /// Gets or sets the offset of the scaled selection area.
        /// </summary>
        Position<int> Offset { get; set; }

        /// <summary>
        /// Gets the position of the scaled selection area.
        /// </summary>
        Position<int> PositionOfScaledSelectionArea { get; }

        /// <summary>
        /// Gets or sets the scale fix point.
        /// </summary>
        ScaleFixPointKind ScaleFixPoint { get; set; }

        /// <summary>
        /// Gets or sets the X and Y scale factors.
        /// </summary>
        Point ScaleXY { get; set; }

        /// <summary>
        /// Gets or sets the selection to scale.
        /// </summary>
        IPatternElementData? SelectionArea { get; set; }

        /// <summary>
        /// Gets or sets the mouse position where the mouse down occurs on the originally selected selection area.<br />
        /// The value doesn't concern the offset changes of <see cref="ScaleFixPoint" />.
        /// </summary>
        Position<int> SourcePosition { get; set; }
    }
}
