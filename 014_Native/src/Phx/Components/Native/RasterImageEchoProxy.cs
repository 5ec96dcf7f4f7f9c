/*
 * Carries one calculated echo: a native insert information of 1928 bytes and an optional native
 * state of 120 bytes, both owned and freed here, plus at most one of the three drawing kinds,
 * picked by the constructor overload. Dispose() destroys and deletes both native blocks and nulls
 * them, so raw pointers handed out by the getters are invalid after that. When the proxy is
 * finalized without Dispose, native data is released only if the proxy is not empty.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Native;

public sealed class RasterImageEchoProxy : IRasterImageEchoProxy
{
    private unsafe CNativeState* immutableState;

    private unsafe CInsertInformation* insertInformation;

    private IDrawing2? drawingNdArea;

    private IDrawing2CdAreaBase? drawingCdArea;

    private IDrawing2NdBarAreaBase? drawingNdBarArea;

    /// <summary>
    /// Every constructor sets it to true, and it decides whether finalization traces and disposes.
    /// </summary>
    private bool isEmpty;

    /// <summary>
    /// Each constructor records the given drawing in its own field and clears the other two, so at
    /// most one drawing is non-null; the pointer overloads take ownership of insertInformation.
    /// </summary>
    public unsafe RasterImageEchoProxy(CInsertInformation* insertInformation, IDrawing2NdBarAreaBase drawing)
    {
        this.insertInformation = null;
        immutableState = null;
        this.insertInformation = insertInformation;
        drawingNdArea = null;
        drawingCdArea = null;
        drawingNdBarArea = drawing;
        isEmpty = true;
    }

    public unsafe RasterImageEchoProxy(CInsertInformation* insertInformation, IDrawing2CdAreaBase drawing)
    {
        this.insertInformation = null;
        immutableState = null;
        this.insertInformation = insertInformation;
        drawingNdArea = null;
        drawingCdArea = drawing;
        drawingNdBarArea = null;
        isEmpty = true;
    }

    /// <summary>
    /// Without a pointer the proxy owns no insert information, and GetInsertInformation returns
    /// null.
    /// </summary>
    public unsafe RasterImageEchoProxy(IDrawing2NdBarAreaBase drawing)
    {
        insertInformation = null;
        immutableState = null;
        insertInformation = null;
        drawingNdArea = null;
        drawingCdArea = null;
        drawingNdBarArea = drawing;
        isEmpty = true;
    }

    public unsafe RasterImageEchoProxy(IDrawing2CdAreaBase drawing)
    {
        insertInformation = null;
        immutableState = null;
        insertInformation = null;
        drawingNdArea = null;
        drawingCdArea = drawing;
        drawingNdBarArea = null;
        isEmpty = true;
    }

    public unsafe RasterImageEchoProxy(CInsertInformation* insertInformation, IDrawing2 drawing)
    {
        this.insertInformation = null;
        immutableState = null;
        this.insertInformation = insertInformation;
        drawingNdArea = drawing;
        drawingCdArea = null;
        drawingNdBarArea = null;
        isEmpty = true;
    }

    public unsafe RasterImageEchoProxy(IDrawing2 drawing)
    {
        insertInformation = null;
        immutableState = null;
        insertInformation = null;
        drawingNdArea = drawing;
        drawingCdArea = null;
        drawingNdBarArea = null;
        isEmpty = true;
    }

    /// <summary>
    /// Destroys each block before deleting it with its struct size, then nulls the pointer so a
    /// repeated Dispose skips it.
    /// </summary>
    private unsafe void ReleaseNativeData()
    {
        if (insertInformation != null)
        {
            NativeModule.DestroyInsertInformation(insertInformation);
            NativeModule.Delete(insertInformation, 1928uL);

            insertInformation = null;
        }

        if (immutableState != null)
        {
            NativeModule.DestroyNativeState(immutableState);
            NativeModule.Delete(immutableState, 120uL);

            immutableState = null;
        }
    }

    /// <summary>
    /// Empty proxies are left alone; any other proxy writes a trace line and releases its native
    /// data through Dispose().
    /// </summary>
    private void FinalizeProxy()
    {
        if (!isEmpty)
        {
            System.Diagnostics.Trace.WriteLine("RasterImageEchoProxy::Finalizer() without previous Dispose() !!!!!");
            Dispose();
        }

        GC.KeepAlive(this);
    }

    public bool IsEmpty
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return isEmpty;
        }
    }

    public IDrawing2? DrawingNdArea => drawingNdArea;

    public IDrawing2CdAreaBase? DrawingCdArea => drawingCdArea;

    public IDrawing2NdBarAreaBase? DrawingNdBarArea => drawingNdBarArea;

    /// <summary>
    /// Returns a raw pointer that the proxy still owns; callers must not free it or keep it past
    /// Dispose.
    /// </summary>
    public unsafe void* GetInsertInformation()
    {
        return insertInformation;
    }

    public unsafe void* GetCalculatedEchoState()
    {
        return immutableState;
    }

    /// <summary>
    /// Runs only without a prior Dispose(), which suppresses finalization.
    /// </summary>
    ~RasterImageEchoProxy()
    {
        Dispose(false);
    }

    /// <summary>
    /// True releases native data directly; false leaves the decision to FinalizeProxy.
    /// </summary>
    protected void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
    {
        if (A_0)
        {
            ReleaseNativeData();
            return;
        }

        FinalizeProxy();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
