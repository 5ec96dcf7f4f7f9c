using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Native
{
    /// <summary>
    /// Interface to calculate all actions which are not rendering for the control data (cd) area.
    /// </summary>
    [Guid("E37BAEA4-8132-40B7-AC6F-C0BE57449737")]
    public interface IRasterImageEchoBusinessCdArea : IRasterImageEchoBusinessBase, IDisposable
    {
        /// <summary>
        /// Must be set before the echo is computed; it is marked NotNull.
        /// </summary>
        [NotNull]
        IDrawing2CdAreaBase DrawingCdArea { get; set; }
    }
}
