/*
 * Pairs a buffer the GPU writes stream output into with a second buffer used to read that data
 * back. ReadBuffer copies all of the first into the second, maps it, and copies bytes into a
 * pinned managed array.
 */
using System;
using System.Runtime.InteropServices;

using Phx.Components.Native.DirectX;
using Phx.Components.Native.DirectX.Direct3D11;

namespace Phx.Components.Native
{
    public class PhxDX11StreamOutBuffer : IDisposable 
    {
        bool disposed = false;
        PhxDX11Device dev;
        internal D3DBuffer soBuffer;
        D3DBuffer rbBuffer;

        ~PhxDX11StreamOutBuffer()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (disposed)
                return;

            disposed = true;
            dev = null;
            // Both buffers are released without null checks, so both must be non-null at
            // construction.
            soBuffer.Dispose();
            rbBuffer.Dispose();
        }

        /// <summary>
        /// Copies numElementsToRead times the size of T bytes; for example, 100 elements of a
        /// 16-byte struct give 1600 bytes. outBuffer must already hold that many elements, since it
        /// is never resized.
        /// </summary>
        public unsafe void ReadBuffer<T>(int numElementsToRead, ref T[] outBuffer) where T : struct
        {
            dev.immediateContext.CopyResource(rbBuffer, soBuffer);

            uint sizeOfStructActually = PhxUtlSizeOfValueType.SizeOfStruct(typeof(T));

            MappedSubresource msr = dev.immediateContext.Map(rbBuffer, 0, Map.Read, MapOptions.None);
            // Pinned so the GC cannot move the array while it is written through a raw pointer.
            GCHandle pin = GCHandle.Alloc(outBuffer, GCHandleType.Pinned);
            byte* SO = (byte*)pin.AddrOfPinnedObject();
            byte* rb = (byte*)msr.Data;


            for (int i = 0; i < (numElementsToRead * sizeOfStructActually); i++)
            {
                SO[i] = rb[i];
            }
            pin.Free();

            dev.immediateContext.Unmap(rbBuffer, 0);
        }

        internal PhxDX11StreamOutBuffer(PhxDX11Device dev, D3DBuffer soBuffer, D3DBuffer rbBuffer)
        {
            this.dev = dev;
            this.soBuffer = soBuffer;
            this.rbBuffer = rbBuffer;
        }

    }
}
