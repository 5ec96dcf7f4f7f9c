using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Native
{
    /// <summary>
    /// Interface to calculate all actions which are not rendering for the needle area (nd area).
    /// </summary>
    [Guid("6CCF365D-C351-4C3C-96B1-D13AC9B44407")]
    // ReSharper disable once InconsistentNaming
    public interface IRasterImageEchoBusinessNdArea : IRasterImageEchoBusinessBase, IDisposable
    {
        /// <summary>
        /// The implementation should throw an error, if one of the properties "DrawingAttributes",
        /// "AreaType", "ExtensionMode" or "Drawing" are not set
        /// </summary>
        [NotNull]
        IDrawing2 Drawing { get; set; }

        /// <see cref="IRasterImageEchoBusinessBase.CalculateEchoForRasterImage(Phx.Components.Native.InsertExtensionMode,Phx.Components.Business.IDrawingAttribute.IDrawingAttributeInsertMode,int)"/>
        IRasterImageEchoProxy CalculateEchoForRasterImage(InsertExtensionMode insertExtensionMode,
            IDrawingAttributeInsertMode insertMode, int horizontalStateOffset, ICloudOfPointsInformation cloudOfHitpoints);
    }
}
