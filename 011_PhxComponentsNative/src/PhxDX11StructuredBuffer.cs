/*
 * Wraps a Direct3D 11 buffer of BType elements and caches at most one shader resource view and one
 * unordered access view, each created on first request. UpdateValues uploads a whole managed
 * array. Dispose releases the buffer and both views once.
 */
using System;
using System.Runtime.InteropServices;

using Phx.Components.Native.DirectX;
using Phx.Components.Native.DirectX.Direct3D11;

namespace Phx.Components.Native
{
    /// <summary>
    /// NOTE: ext init only
    /// </summary>
    /// <typeparam name="BType"></typeparam>
    public class PhxDX11StructuredBuffer<BType> : IDisposable where BType : struct
    {
        internal bool disposed = false;
        internal D3DBuffer buf;
        internal PhxDX11Device dev;
        /// <summary>
        /// Size in bytes of one BType element as given at creation; the readback subclass
        /// multiplies it by the element count.
        /// </summary>
        internal UInt32 sizeOfBuf;
        PhxDX11SRV srv = null;
        PhxDX11UAV uav = null;

        internal PhxDX11StructuredBuffer(PhxDX11Device dev, UInt32 sizeOfBufType, D3DBuffer buf)
        {
            this.buf  = buf;
            this.sizeOfBuf = sizeOfBufType;
            this.dev  = dev;
        }

        public void UpdateValues(BType[] val)
        {
            // Pinned so the GC cannot move the array while its address is passed to the device.
            GCHandle handle = GCHandle.Alloc(val, GCHandleType.Pinned);
            IntPtr ptr = handle.AddrOfPinnedObject();
            // With no box and zero pitches the whole buffer is written from ptr, so val must cover
            // the full buffer size.
            dev.immediateContext.UpdateSubresource(buf,
                           0, ptr, 0, 0);
            handle.Free();
        }

        /// <summary>
        /// Repeated calls return the same wrapper, which this buffer's Dispose releases, so callers
        /// should not use it after that.
        /// </summary>
        public PhxDX11SRV CreateSRV()
        {
            if (srv == null)
            {
                var srv1 = dev.CreateShaderResourceView(buf);
                srv = new PhxDX11SRV(dev, srv1);
            }

            return srv;
        }

        public PhxDX11UAV CreateUAV()
        {
            if (uav == null)
            {
                var uav1 = dev.CreateUnorderedAccessView(buf);
                uav = new PhxDX11UAV(dev, uav1);
            }

            return uav;
        }

        /// <summary>
        /// Runs once; the views are released after the buffer.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;

            disposed = true;

            if (buf != null)
            {
                buf.Dispose();
                buf = null;
            }

            if (srv != null)
            {
                srv.Dispose();
                srv = null;
            }

            if (uav != null)
            {
                uav.Dispose();
                uav = null;
            }

            dev = null;
        }

        ~PhxDX11StructuredBuffer()
        {
            Dispose();
        }
    }
}
