using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Phx.Components.Data;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// Rectangle <see cref="IDrawing2" /> to create and draw a rectangle with the current color and the specified thickness.
    /// </summary>
    [Guid("35910B0E-512D-4258-90CC-52ADF1EA2183")]
    // ReSharper disable once InconsistentNaming
    public interface IDrawing2Rectangle : IDrawing2, IDisposable, INotifyPropertyChanged, IKwDrawing2
    {
        /// <summary>
        /// Gets or sets a value indicating whether rectangle will be filled with the current color. Otherwise the rectangle is a frame only.
        /// </summary>
        bool IsFilled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether width and height have the same size.
        /// </summary>
        bool IsSquare { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether start drawing with center on mouse clicked position.
        /// </summary>
        bool IsStartOnCenter { get; set; }

        /// <summary>
        /// Gets or sets the vertical resolution of the pattern
        /// </summary>
        double ScaleFactorY { get; set; }

        /// <summary>
        /// Gets or sets the thickness. Valid values: 1, 2 and 5.<br />
        /// Values less then 1 are set to 1. And values greater then 5 are set to 5.<br />
        /// Default value is 1.
        /// </summary>
        int Thickness { get; set; }

        /// <summary>
        /// Additional free space at each border of bounding box
        /// </summary>
        Dimension<int> Offset { get; set; }
    }
}
