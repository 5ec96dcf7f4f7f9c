/*
 * Owns a 2D texture and the shader resource view that lets shaders read it, and releases both once
 * on Dispose, the view before the texture it refers to. Both get debug names at construction so
 * graphics debuggers can identify them.
 */
using System;

using Phx.Components.Native.DirectX.Direct3D11;
using Phx.Components.Native.DirectX.Direct3D9;
using Phx.Components.Native.DirectX.Direct3D10;
using Phx.Components.Native.DirectX.Graphics;

namespace Phx.Components.Native
{
    public class PhxDX11Texture : IDisposable
    {
        private bool disposed = false;
        private Texture2D texture;
        internal ShaderResourceView srView;

        internal PhxDX11Texture(Texture2D texture, ShaderResourceView srView)
        {
            this.texture = texture;
            this.srView = srView;
            PhxDX11UtlSetDebugName.Set(this.texture, "Texture");
            PhxDX11UtlSetDebugName.Set(this.srView, "Texture SRView");
        }

        public void Dispose()
        {
            if (disposed)
                return;

            // The flag makes repeated calls do nothing; there is no finalizer, so only an explicit
            // Dispose releases them.
            disposed = true;
            if (srView != null)
            {
                srView.Dispose();
                srView = null;
            }
            if (texture != null)
            {
                texture.Dispose();
                texture = null;
            }
        }
    }
}
