/*
 * Extends the structured buffer with rbBuf, a second buffer that receives a copy of the GPU data
 * so the CPU can map it. ReadBack copies the requested byte range into rbBuf and then into a
 * managed array, four bytes at a time.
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
    public class PhxDX11StructuredBufferForReadback<BType> : PhxDX11StructuredBuffer<BType> where BType : struct
    {
        D3DBuffer rbBuf;

        internal PhxDX11StructuredBufferForReadback(PhxDX11Device dev, UInt32 sizeOfBufType, D3DBuffer buf, D3DBuffer rbBuf) 
           : base(dev, sizeOfBufType, buf)
        {
            this.rbBuf = rbBuf;
        }

        /// <summary>
        /// Hides the base Dispose: it releases the base buffer and views first, then rbBuf.
        /// </summary>
        new public void Dispose()
        {
            if (disposed)
                return;

            base.Dispose();

            if (rbBuf != null)
            {
                rbBuf.Dispose();
                rbBuf = null;
            }
        }

        public unsafe void ReadBack(BType[] readBuffer)
        {
            Box box = new Box();
            box.Left  = 0;
            // The box is measured in bytes along x; for example, 10 elements of 16 bytes give
            // Right = 160, with one row and one slice.
            box.Right = (UInt32)readBuffer.Length * sizeOfBuf;
            box.Top   = 0;
            box.Bottom = 1;
            box.Front = 0;
            box.Back  = 1;
            dev.immediateContext.CopySubresourceRegion(rbBuf, 0, 0, 0, 0, buf, 0, box);
            // Map waits until the copy into rbBuf has finished.
            MappedSubresource msr = dev.immediateContext.Map(rbBuf, 0, Map.Read, MapOptions.None);
            UInt32* dat = (UInt32*)msr.Data;

            GCHandle pin = GCHandle.Alloc(readBuffer, GCHandleType.Pinned);
            UInt32* RB = (UInt32*)pin.AddrOfPinnedObject();

            // Copies 32-bit words, so 160 bytes take 40 iterations.
            for (int i = 0; i < (readBuffer.Length * sizeOfBuf / 4); i++)
            {
                *RB++ = *dat++;
            }
            pin.Free();

            dev.immediateContext.Unmap(rbBuf, 0);
        }

        ~PhxDX11StructuredBufferForReadback()
        {
            Dispose();
        }
    }
}
