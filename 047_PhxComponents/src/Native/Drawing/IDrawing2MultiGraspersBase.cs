using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// Base interface for <see cref="IDrawing2Polygon" /> and <see cref="IDrawing2MultiCopy" /> with same basic properties.
    /// </summary>
    [Guid("DF9073D0-DA32-4A3B-B72A-FA1CBC633F8E")]
    public interface IDrawing2MultiGraspersBase : IDrawing2, IDisposable, INotifyPropertyChanged, IKwDrawing2
    {
        /// <summary>
        /// Gets or sets the dots.
        /// </summary>
        int Dots { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the elements are drawn closed.
        /// </summary>
        bool IsClosed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the elements are drawn filled.
        /// </summary>
        bool IsFilled { get; set; }

        /// <summary>
        /// Gets or sets the spaces.
        /// </summary>
        int Spaces { get; set; }

        /// <summary>
        /// Gets or sets the thickness.
        /// </summary>
        int Thickness { get; set; }

        /// <summary>
        /// Gets or sets the thickness fix point.
        /// </summary>
        Adjustment ThicknessAdjustment { get; set; }
    }
}
