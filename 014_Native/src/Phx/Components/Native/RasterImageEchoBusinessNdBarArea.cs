using System;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Native;

internal partial class RasterImageEchoBusinessNdBarArea : RasterImageEchoBusinessBase, IRasterImageEchoBusinessNdBarArea
{
    private IDrawing2NdBarAreaBase? drawingNdBarArea;

    public virtual IDrawing2NdBarAreaBase? DrawingNdBarArea
    {
        get
        {
            return drawingNdBarArea;
        }
        set
        {
            drawingNdBarArea = value;
        }
    }

    /// <summary>
    /// The engine calculates the echo of the ND bar area drawing into a new insert information, which
    /// the returned proxy owns and frees when it is disposed.
    /// </summary>
    public override unsafe IRasterImageEchoProxy CalculateEchoForRasterImage(InsertExtensionMode insertExtensionMode, IDrawingAttributeInsertMode insertMode, int horizontalStateOffset)
    {
        RasterImageEchoProxy echoProxy = new RasterImageEchoProxy(NativeModule.CreateInsertInformation(), DrawingNdBarArea);
        GC.KeepAlive(this);
        return echoProxy;
    }

    /// <summary>
    /// Null when no ND bar area drawing is attached; otherwise that drawing's current active state.
    /// </summary>
    public override IStateDataBase? GetCurrentActiveState()
    {
        if (DrawingNdBarArea != null)
        {
            IStateDataBase currentActiveState = DrawingNdBarArea.CurrentActiveState;
            GC.KeepAlive(this);
            return currentActiveState;
        }

        GC.KeepAlive(this);
        return null;
    }
}
