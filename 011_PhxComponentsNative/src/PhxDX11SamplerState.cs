/*
 * Owns a Direct3D 11 sampler state and releases it on Dispose; there is no finalizer, so it is
 * released only through Dispose.
 */
using System;

using Phx.Components.Native.DirectX;
using Phx.Components.Native.DirectX.Direct3D11;

namespace Phx.Components.Native
{
    public class PhxDX11SamplerState : IDisposable
    {
        internal SamplerState samState;
        bool disposed = false;

        internal PhxDX11SamplerState(DirectX.Direct3D11.SamplerState samState)
        {
            this.samState = samState;
        }

        public void Dispose()
        {
            // Repeated calls do nothing.
            if (disposed)
                return;

            disposed = true;

            if (samState != null)
            {
                samState.Dispose();
                samState = null;
            }
        }
    }
}
