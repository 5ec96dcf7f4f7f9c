using System;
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
