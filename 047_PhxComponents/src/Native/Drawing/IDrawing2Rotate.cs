using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    ///     The <see cref="IDrawing2Rotate" /> shows a rotation tool on mouse pressed.
    ///     You can draw a grasper on <see cref="IDrawing2.PreviewPatternElement" />. The second mouse position defines the direction from start to end position and allowed are only 0.0° to 45.0° and 90.0° to 135.0° rotations.
    /// </summary>
    [Guid("30ED9A23-A7CB-4AED-9857-BBDE51305FF0")]
    // ReSharper disable once InconsistentNaming
    public interface IDrawing2Rotate : IDrawing2, IDisposable, INotifyPropertyChanged, IKwDrawing2
    {
        /// <summary>
        /// Gets or sets the angle. Valid values: 0, 15, 30, 45, 90, 105, 120, 135, 180, 195, 210, 225, 270, 285, 300, 315, 360, 375, 390, 405 and 450.<br/>
        /// Default value is 0.
        /// </summary>
        int Angle { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether angle fix is active.
        /// </summary>
        bool IsFixedAngle { get; set; }

        /// <summary>
        /// Gets the absolute value of <see cref="SourcePosition" /> plus position on the <see cref="IDrawing2.PreviewPatternElement" /> until element's edge to top-left.
        /// </summary>
        Position<int> PositionOfRotatedElement { get; }

        /// <summary>
        /// Gets or sets the source position.
        /// </summary>
        Position<int> SourcePosition { get; set; }

        /// <summary>
        /// Gets or sets the size of the rotated drawing element. The values are clipped to 0.
        /// </summary>
        Dimension<int> SizeOfRotatedDrawingElement { get; set; }
    }
}
