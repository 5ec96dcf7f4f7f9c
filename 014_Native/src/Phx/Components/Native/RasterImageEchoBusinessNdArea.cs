/*
 * Echo business for the ND area. It holds the IDrawing2 whose echo is calculated, returns that
 * drawing's active state, and wraps a newly created native insert information together with the
 * drawing in a proxy.
 */
using System;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Native;

internal partial class RasterImageEchoBusinessNdArea : RasterImageEchoBusinessBase, IRasterImageEchoBusinessNdArea
{
    private IDrawing2? drawing;

    private IDrawingAttributePatternElement? drawingAttributePatternElement;

    public virtual IDrawing2? Drawing
    {
        get
        {
            return drawing;
        }
        set
        {
            drawing = value;
        }
    }

    /// <summary>
    /// Forwards with a null cloud of hit points, so both overloads build the same kind of proxy.
    /// </summary>
    public override IRasterImageEchoProxy CalculateEchoForRasterImage(InsertExtensionMode insertExtensionMode, IDrawingAttributeInsertMode insertMode, int horizontalStateOffset)
    {
        return CalculateEchoForRasterImage(insertExtensionMode, insertMode, horizontalStateOffset, null!);
    }

    /// <summary>
    /// The engine calculates the echo of the drawing (or of the given cloud of hit points) into a
    /// new insert information, which the returned proxy owns and frees when it is disposed.
    /// </summary>
    public virtual unsafe IRasterImageEchoProxy CalculateEchoForRasterImage(InsertExtensionMode insertExtensionMode, IDrawingAttributeInsertMode insertMode, int horizontalStateOffset, ICloudOfPointsInformation cloudOfHitpoints)
    {
        // Drawing's static type IDrawing2 selects the proxy constructor that records the ND area
        // drawing, even when Drawing is null; the proxy takes ownership of the new insert
        // information.
        RasterImageEchoProxy echoProxy = new RasterImageEchoProxy(NativeModule.CreateInsertInformation(), Drawing);
        GC.KeepAlive(this);
        return echoProxy;
    }

    public override IStateDataBase? GetCurrentActiveState()
    {
        // Without a drawing there is no state, so null is returned.
        if (Drawing != null)
        {
            IStateDataBase currentActiveState = Drawing.CurrentActiveState;
            GC.KeepAlive(this);
            return currentActiveState;
        }

        GC.KeepAlive(this);
        return null;
    }
}
