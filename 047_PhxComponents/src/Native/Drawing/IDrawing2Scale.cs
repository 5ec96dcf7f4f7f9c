using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    ///     The <see cref="IDrawing2Scale" /> shows a scaling tool on mouse pressed.
    ///     You can draw a scaling grasper on <see cref="IDrawing2.PreviewPatternElement" />. With horizontal distance between first and second mouse position we can scale X direction. The same for Y direction.
    ///     The scale factors for X and Y are available with <see cref="ScaleXY"/>.
    /// </summary>
    [Guid("4535048F-C299-4F8E-B26A-5316F379CC24")]
    // ReSharper disable once InconsistentNaming
    public interface IDrawing2Scale : IDrawing2, IDisposable, INotifyPropertyChanged, IKwDrawing2
    {
        /// <summary>
        /// Gets or sets a value indicating whether X and Y should be changed with the same factor.
        /// </summary>
        bool IsKeepRatio { get; set; }

        /// <summary>
        /// Gets or sets the offset of the scaled <see cref="IDrawing2.PreviewPatternElement" />
        /// depending on their original position. Start drawing position is top left.<br />
        /// But this can be changed with <see cref="ScaleFixPoint" />.
        /// </summary>
        Position<int> Offset { get; set; }

        /// <summary>
        /// Gets the position of the scaled <see cref="IDrawing2.PreviewPatternElement" />
        /// including <see cref="Offset" /> for drawing.
        /// </summary>
        Position<int> PositionOfScaledElement { get; }

        /// <summary>
        /// Gets or sets the scale fix point.
        /// </summary>
        ScaleFixPointKind ScaleFixPoint { get; set; }

        /// <summary>
        /// Gets or sets the X and Y scale factors.
        /// </summary>
        Point ScaleXY { get; set; }

        /// <summary>
        /// Gets or sets the size of the scaled drawing element. The values are clipped to 0.
        /// </summary>
        Dimension<int> SizeOfScaledDrawingElement { get; set; }

        /// <summary>
        /// Gets or sets the mouse position where the mouse down occurs on the originally selected <see cref="IDrawing2.PreviewPatternElement" />.<br />
        /// The value doesn't concern the offset changes of <see cref="ScaleFixPoint" />.
        /// </summary>
        Position<int> SourcePosition { get; set; }
    }
}
