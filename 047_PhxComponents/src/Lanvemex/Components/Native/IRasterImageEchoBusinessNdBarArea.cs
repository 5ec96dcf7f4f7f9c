using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Native
{
    /// <summary>
    /// Interface to calculate all actions which are not rendering for the needle bar (nd bar) area.
    /// </summary>
    [Guid("EFA0EDFC-D1AA-4656-9D94-EB3CA817F848")]
    public interface IRasterImageEchoBusinessNdBarArea : IRasterImageEchoBusinessBase, IDisposable
    {
        /// <summary>
        /// Drawing surface for the bar area; set it before computing the echo.
        /// </summary>
        [NotNull]
        IDrawing2NdBarAreaBase DrawingNdBarArea { get; set; }
    }
}
