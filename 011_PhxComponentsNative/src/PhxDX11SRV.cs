/*
 * Holds one shader resource view with the device it was made on, and releases the view once, from
 * Dispose or the finalizer.
 */
using Phx.Components.Native.DirectX.Direct3D11;
using Phx.Components.Native.DirectX.Direct3D10;

namespace Phx.Components.Native
{
    public class PhxDX11SRV
    {
        bool disposed = false;
        internal ShaderResourceView srv;
        PhxDX11Device dev;

        internal PhxDX11SRV(PhxDX11Device dev, ShaderResourceView srv)
        {
            this.srv = srv;
            this.dev = dev;
        }

        /// <summary>
        /// Internal, so only code in this assembly, such as the structured buffer that caches it,
        /// can release the view.
        /// </summary>
        internal void Dispose()
        {
            if (disposed)
                return;

            disposed = true;

            if (srv != null)
            {
                srv.Dispose();
                srv = null;
            }

            dev = null;
        }

        ~PhxDX11SRV()
        {
            this.Dispose();
        }
    }
}
