/*
 * Holds one constant buffer and the device that created it, and uploads a whole CBType value into
 * that buffer through the device's immediate context.
 */
using System;
using System.Runtime.InteropServices;
using Phx.Components.Native.DirectX.Direct3D11;

namespace Phx.Components.Native;

public class PhxDX11ConstantBuffer<CBType> : IDisposable, IPhxDX11ConstantBuffer
{
    private bool disposed;
    private D3DBuffer buf;
    private PhxDX11Device dev;

    #region Methods

    public void UpdateValues(CBType val)
    {
        // Pin the cb
        var hHandle = GCHandle.Alloc(val, GCHandleType.Pinned);
        var nativeVal = hHandle.AddrOfPinnedObject();

        // Copy(update) the data into the constant buffer
        dev.immediateContext.UpdateSubresource(buf, 0, nativeVal, 0, 0);

        // Unpin the cb
        hHandle.Free();
    }

    /// <summary>
    /// Clears both buf and dev, so UpdateValues must not be called after Dispose.
    /// </summary>
    public void Dispose()
    {
        if (disposed) return;
        disposed = true;
        if (buf != null)
        {
            buf.Dispose();
            buf = null;
        }

        dev = null;
    }

    #endregion

    #region Constructors and Destructor

    internal PhxDX11ConstantBuffer(PhxDX11Device dev, D3DBuffer buf)
    {
        this.buf = buf;
        this.dev = dev;
    }

    ~PhxDX11ConstantBuffer()
    {
        Dispose();
    }

    #endregion

    #region Properties

    public D3DBuffer DxBuffer => buf;

    #endregion
}
