using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    ///     The <see cref="IDrawing2RotateSelection" /> shows a rotation tool on mouse pressed.
    ///     You can draw a grasper on <see cref="IDrawing2.PreviewPatternElement" />. The second mouse position defines the direction from start to end position and allowed are only 0.0° to 45.0° and 90.0° to 135.0° rotations.
    /// </summary>
    [Guid("CA8666B4-1C00-4A99-AAD4-C6FE539D660C")]
    // ReSharper disable once InconsistentNaming
    public interface IDrawing2RotateSelection : IDrawing2, IDisposable, INotifyPropertyChanged, IKwDrawing2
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
        /// Gets or sets the source position.
        /// </summary>
        Position<int> SourcePosition { get; set; }

        /// <summary>
        /// Gets or sets the selection area.
        /// </summary>
        IPatternElementData? SelectionArea { get; set; }
    }
}
