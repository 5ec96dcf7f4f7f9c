using System;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Native;

internal partial class RasterImageEchoBusinessCdArea : RasterImageEchoBusinessBase, IRasterImageEchoBusinessCdArea
{
    private IDrawing2CdAreaBase? drawingCdArea;

    public virtual IDrawing2CdAreaBase? DrawingCdArea
    {
        get
        {
            return drawingCdArea;
        }
        set
        {
            drawingCdArea = value;
        }
    }

    /// <summary>
    /// The engine calculates the echo of the CD area drawing into a new insert information, which
    /// the returned proxy owns and frees when it is disposed.
    /// </summary>
    public override unsafe IRasterImageEchoProxy CalculateEchoForRasterImage(InsertExtensionMode insertExtensionMode, IDrawingAttributeInsertMode insertMode, int horizontalStateOffset)
    {
        RasterImageEchoProxy echoProxy = new RasterImageEchoProxy(NativeModule.CreateInsertInformation(), DrawingCdArea);
        GC.KeepAlive(this);
        return echoProxy;
    }

    /// <summary>
    /// Null when no CD area drawing is attached; otherwise that drawing's current active state.
    /// </summary>
    public override IStateDataBase? GetCurrentActiveState()
    {
        if (DrawingCdArea != null)
        {
            IStateDataBase currentActiveState = DrawingCdArea.CurrentActiveState;
            GC.KeepAlive(this);
            return currentActiveState;
        }

        GC.KeepAlive(this);
        return null;
    }
}
