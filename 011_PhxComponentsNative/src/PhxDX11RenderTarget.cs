/*
 * Wraps a Direct3D 11 render target: a color texture, a second color texture, an optional resolve
 * texture and a depth buffer, all handed in by the internal constructor and released together by
 * Dispose. Rendering writes into texture through view. CopyRenderingBufferToEchoBuffer copies
 * texture into texture1, and ResolveOversampling flattens texture1 into
 * textureWithoutOversampling. GetSharedDX9Surface then exposes whichever of those two holds the
 * final image to Direct3D 9 through a shared handle. For CPU access, ReadPixelAtPosition and
 * ReadImage copy from texture into staging textures that are created on first use, then map them;
 * the device is only referenced and never released here.
 */
using System;
using System.Runtime.InteropServices;

using Phx.Components.Native.DirectX;
using Phx.Components.Native.DirectX.Direct3D9;
using Phx.Components.Native.DirectX.Direct3D11;
using Phx.Components.Native.DirectX.Direct3D10;
using Phx.Components.Native.DirectX.Graphics;

namespace Phx.Components.Native
{
    public class PhxDX11RenderTarget : IDisposable
    {
        /// <summary>
        /// Called by ReadImage while the staging texture is mapped; buffer is valid only until the
        /// callback returns, and format is the numeric value of the staging texture's format.
        /// </summary>
        public delegate void ProcessImageCallback(IntPtr buffer, UInt32 width, UInt32 height, UInt32 format);
    
        const string DLLName = "D3DScene.dll";
        PhxDX11Device dev;
        UInt32 width, height;
        Texture2D texture, texture1;
        Texture2D textureWithoutOversampling;
        Texture2D depth;
        Texture2D readBackBufferPixel; // Speichert nur einen einzelnen Pixel
        Texture2D readBackBuffer; // Speichert die gerenderte_Scene (jeden Pixel)
        PhxDX9Direct3DSurface surface9;
        bool disposed = false;
        /// <summary>
        /// Internal so device code can bind these views; Clear uses view and depthView.
        /// </summary>
        internal RenderTargetView view, view1;
        internal DepthStencilView depthView;

        /// <summary>
        /// The finalizer routes to Dispose, so the native resources are released even if the caller
        /// never disposes.
        /// </summary>
        ~PhxDX11RenderTarget()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            // Dispose can run twice, explicitly and from the finalizer; the flag is set first so
            // the second call does nothing.
            if (disposed)
                return;

            disposed = true;

            if (texture != null)
                texture.Dispose();
            if (view != null)
                view.Dispose();

            if (texture1 != null)
                texture1.Dispose();
            if (view1 != null)
                view1.Dispose();

            if (textureWithoutOversampling != null)
                textureWithoutOversampling.Dispose();

            if (depth != null)
                depth.Dispose();
            if (depthView != null)
                depthView.Dispose();

            if (readBackBufferPixel != null)
                readBackBufferPixel.Dispose();
            if (readBackBuffer != null)
                readBackBuffer.Dispose();

            // surface9 exists only after GetSharedDX9Surface has been called.
            if (surface9 != null)
                surface9.Dispose();


            // After release the fields are nulled, so later calls fail on a null reference instead
            // of touching released objects; dev is dropped but not disposed.
            dev = null;
            texture = null;
            view = null;
            texture1 = null;
            view1 = null;
            textureWithoutOversampling = null;
            depth = null;
            depthView = null;
            readBackBufferPixel = null;
            readBackBuffer = null;
            surface9 = null;
        }

        /// <summary>
        /// Use this function if you want to implement you own screenshot mechanism,
        /// in this case you have to use <c>RegisterImageProcessingCallback(ProcessImageCallback)</c>.
        /// </summary>
        public void CopyRenderingBufferToEchoBuffer()
        {
            // Full copy of texture into texture1, which needs matching size and format; run it
            // before ResolveOversampling, which reads texture1.
            dev.immediateContext.CopyResource(texture1, texture);
        }

        public void ResolveOversampling()
        {
            // Without a resolve target there is nothing to do, and GetSharedDX9Surface uses
            // texture1 directly.
            if (textureWithoutOversampling == null)
                return;
            Box box = new Box();
            box.Left = 0;
            box.Right = width;
            box.Top = 0;
            box.Bottom = height;
            box.Front = 0;
            box.Back = 1;
            // Resolves subresource 0 of texture1 into subresource 0 of textureWithoutOversampling
            // as B8G8R8A8_UNorm, merging the samples of each pixel into one.
            dev.immediateContext.ResolveSubresource(textureWithoutOversampling, 0, texture1, 0, Format.B8G8R8A8_UNorm);
        }

        public void Clear()
        {
            // Opaque black: RGB 0 and alpha 1.
            ColorRgba color = new ColorRgba(0.0f, 0.0f, 0.0f, 1.0f);

            // Only view is cleared; texture1 keeps whatever was last copied into it.
            dev.immediateContext.ClearRenderTargetView(view, color);
            // Clears depth to 0.0 only; the stencil is left as it is because ClearOptions.Depth
            // does not include it.
            dev.immediateContext.ClearDepthStencilView(depthView, ClearOptions.Depth, 0.0f, 0);
        }

        public IntPtr GetSharedDX9Surface()
        {

            // The surface is created once and cached, so later calls return the same native
            // pointer until Dispose.
            if (surface9 != null)
            {
                return surface9.NativeInterface;
            }
            else
            {
                // Shares the resolved image when there is one, otherwise texture1.
                Texture2D text1 = texture1;
                if (textureWithoutOversampling != null)
                    text1 = textureWithoutOversampling;

                // The shared handle is read through the DXGI resource interface, which is released
                // right away because only the handle is kept.
                Resource res = text1.QueryInterface<Resource>();
                IntPtr sh = res.SharedHandle;

                res.Dispose();

                // Opens the same GPU memory in the Direct3D 9 device by passing the shared handle,
                // with one mip level and the source's width and height.
                PhxDX9Direct3DTexture9 tex9 = dev.GetDX9Device().CreateTexture(text1.Description.Width,
                    text1.Description.Height,
                    1,
                    1, 21 /* D3DFMT_A8R8G8B8 */, 0, ref sh);
                // Only the level-0 surface is kept; the texture wrapper is disposed.
                surface9 = tex9.GetSurfaceLevel(0);
                tex9.Dispose();
                return surface9.NativeInterface;
            }
        }

        /// <summary>
        /// Moain method to read back the rendering engine result.
        /// 
        /// Retreive Pixel from Position (x,y).
        /// (0,0) top left corner
        /// (1,0) at x-axis
        /// (0,1) at y-axis (down) 
        /// </summary>
        public unsafe uint ReadPixelAtPosition(uint x, uint y)
        {
            // Coordinates are zero based; anything outside width by height returns uint.MaxValue.
            // For example, x = 800 on an 800-pixel-wide target does this, and callers cannot tell
            // that result from a pixel whose 32 bits are all set.
            if ((x < 0) || (y < 0) || (x >= width) || (y >= height))
                return uint.MaxValue;

            // The one-pixel staging texture is created on first use and reused afterwards.
            if (readBackBufferPixel == null)
                this.CreateStagingBufferPixel(); // Create a pixel staging buffer


            // Selects exactly one pixel. For (10, 5) the box covers column 10 up to 11 and row 5
            // up to 6, with right and bottom exclusive, one slice deep.
            Box box = new Box();
            box.Left = x;
            box.Right = x + 1;
            box.Top = y;
            box.Bottom = y + 1;
            box.Front = 0;
            box.Back = 1;
            // Goes to (0,0,0) of the staging texture, since that texture is only 1 by 1.
            dev.immediateContext.CopySubresourceRegion(readBackBufferPixel, 0, 0, 0, 0, texture, 0, box);
            // Mapping for read waits until the GPU copy has finished, so this stalls the caller.
            MappedSubresource data = dev.immediateContext.Map(readBackBufferPixel, 0, Map.Read, MapOptions.None);
            // Reads 4 bytes, which fits a 32-bit-per-pixel format; the bit layout is that of
            // texture, because the staging format is copied from it.
            UInt32 pixel = *((UInt32*)data.Data);
            // Unmapped before returning so the staging texture can be copied into again on the
            // next call.
            dev.immediateContext.Unmap(readBackBufferPixel, 0);

            return pixel;
        }

        /// <summary>
        /// Alternative method to read back individual pixel from GPU buffer to CPU.
        /// (NOTE: This method is very slow!)
        /// </summary>
        public unsafe bool ReadImage(ProcessImageCallback callback)
        {
            // The full-size staging texture is created on first use and reused.
            if (readBackBuffer == null)
                this.CreateStagingBuffer(); // Create a pixel staging buffer

            // Covers the whole target, 0 to width by 0 to height.
            Box box = new Box();
            box.Left = 0;
            box.Right = width;
            box.Top = 0;
            box.Bottom = height;
            box.Front = 0;
            box.Back = 1;
            dev.immediateContext.CopySubresourceRegion(readBackBuffer, 0, 0, 0, 0, texture, 0, box);
            // Waits for the GPU copy to finish before the callback sees the data.
            MappedSubresource data = dev.immediateContext.Map(readBackBuffer, 0, Map.Read, MapOptions.None);
            _ = *((UInt32*)data.Data);

            // Return the user to do whatever she or he wants to do with the image
            callback(
                    data.Data,
                    width,
                    height,
                    (UInt32)readBackBuffer.Description.Format);


            // Unmapped only after the callback returns; callers must copy anything they need
            // inside the callback.
            dev.immediateContext.Unmap(readBackBuffer, 0);

            return true;
        }

        /// <summary>
        /// Takes ownership of every passed texture and view, since Dispose releases each one;
        /// textureWithoutOversampling may be null, in which case resolving is skipped.
        /// </summary>
        internal PhxDX11RenderTarget(PhxDX11Device dev, UInt32 width, UInt32 height, Texture2D texture, Texture2D texture1,
            RenderTargetView view, RenderTargetView view1, Texture2D textureWithoutOversampling,
            Texture2D depth, DepthStencilView depthView)
        {
            this.dev = dev;
            this.width = width;
            this.height = height;

            this.texture = texture;
            this.texture1 = texture1;
            this.view = view;
            this.view1 = view1;
            this.textureWithoutOversampling = textureWithoutOversampling;
            this.depth = depth;
            this.depthView = depthView;

            // Debug names let graphics debuggers identify these resources.
            PhxDX11UtlSetDebugName.Set(this.texture, "RTTexture");
            PhxDX11UtlSetDebugName.Set(this.texture1, "RTTexture1");
            PhxDX11UtlSetDebugName.Set(this.view, "RTView");
            PhxDX11UtlSetDebugName.Set(this.view1, "RTView1");
            PhxDX11UtlSetDebugName.Set(this.textureWithoutOversampling, "RTLowResTextureXXX");
            PhxDX11UtlSetDebugName.Set(this.depth, "RTDepth");
            PhxDX11UtlSetDebugName.Set(this.depthView, "RTDepthView");
        }

        /// <summary>
        /// Builds a 1 by 1, single-sample, CPU-readable staging texture for ReadPixelAtPosition.
        /// </summary>
        void CreateStagingBufferPixel()
        {
            SampleDescription desc = new SampleDescription();
            desc.Count = 1;
            desc.Quality = 0;
            Texture2DDescription texDesc = new Texture2DDescription();
            texDesc.Height = 1;
            texDesc.Width = 1;
            texDesc.MipLevels = 1;
            texDesc.ArraySize = 1;
            texDesc.SampleDescription = desc;
            texDesc.CpuAccessOptions = CpuAccessOptions.Read;
            texDesc.Usage = Usage.Staging; // must be "staging" for CPU reading back
            texDesc.BindingOptions = BindingOptions.None;
            texDesc.MiscellaneousResourceOptions = MiscellaneousResourceOptions.None;
            // Same format as texture so the region copy from texture is allowed.
            texDesc.Format = this.texture.Description.Format;

            readBackBufferPixel = dev.CreateTexture2D(texDesc);

            PhxDX11UtlSetDebugName.Set(this.readBackBufferPixel, "Readback Buffer Pixel");
        }

        /// <summary>
        /// Same as CreateStagingBufferPixel but sized width by height, for ReadImage.
        /// </summary>
        void CreateStagingBuffer()
        {
            SampleDescription desc = new SampleDescription();
            desc.Count = 1;
            desc.Quality = 0;
            Texture2DDescription texDesc = new Texture2DDescription();
            texDesc.Height = height;
            texDesc.Width = width;
            texDesc.MipLevels = 1;
            texDesc.ArraySize = 1;
            texDesc.SampleDescription = desc;
            texDesc.CpuAccessOptions = CpuAccessOptions.Read;
            texDesc.Usage = Usage.Staging; // must be "staging" for CPU reading back
            texDesc.BindingOptions = BindingOptions.None;
            texDesc.MiscellaneousResourceOptions = MiscellaneousResourceOptions.None;
            texDesc.Format = this.texture.Description.Format;

            readBackBuffer = dev.CreateTexture2D(texDesc);

            PhxDX11UtlSetDebugName.Set(this.readBackBuffer, "Readback Buffer");
        }
    }
}
