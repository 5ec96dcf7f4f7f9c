using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// Pencil <see cref="IDrawing2" /> to draw single needles or rastered areas.
    /// </summary>
    [Guid("93B886B9-5D8F-47DB-B1BA-FD9F1AE70B17")]
    // ReSharper disable once InconsistentNaming
    public interface IDrawing2Pencil : IDrawing2, IDisposable, INotifyPropertyChanged, IKwDrawing2
    {
        /// <summary>
        /// Gets or sets the thickness.
        /// </summary>
        int Thickness { get; set; }
    }
}
