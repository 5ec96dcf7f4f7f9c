using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Phx.Components.Data;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// Drawing element to generate a pattern snippet with several copies
    /// of the necessary patch to transpose another snippet from the source row to destination row.
    /// </summary>
    [Guid("24599E2D-A27C-48A5-8A6B-AB23E4229E67")]
    public interface IDrawing2MultiCopy : IDrawing2, IDisposable, INotifyPropertyChanged, IKwDrawing2
    {
        /// <summary>
        /// Position where the copying starts.
        /// </summary>
        Position<int> StartPosition { get; set; }

        /// <summary>
        /// Offset of a copy.
        /// </summary>
        Dimension<int> Offset { get; set; }

        /// <summary>
        /// Number of copies.
        /// </summary>
        int NumberOfCopies { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether manual grasper is moved.
        /// </summary>
        /// <remarks>This property concerns the automatic calculation of the outside area for inserting.</remarks>
        // ReSharper disable once InconsistentNaming
        bool IsManualGrasperMoving { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether inserting is outside the left of the form.
        /// </summary>
        bool IsInsertOutsideFormLeft { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether inserting is outside the right of the form.
        /// </summary>
        bool IsInsertOutsideFormRight { get; set; }
    }
}
