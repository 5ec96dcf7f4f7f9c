/*
 * Wraps one compute shader built from bytecode that the device loads from a numbered resource, and
 * releases it on Dispose or finalization.
 */
using System;
using Phx.Components.Native.DirectX.Direct3D11;

namespace Phx.Components.Native;

public class PhxDX11ComputeShader : IDisposable
{
    #region Attributes and properties

    internal ComputeShader shader;
    private bool disposed;

    #endregion

    #region Constructors and Destructor

    public PhxDX11ComputeShader(PhxDX11Device dev, int id, string debugName)
    {
        // Load
        if (!dev.LoadResource(id, out var ptr, out var size)) return;

        // Create
        shader = dev.CreateComputeShader(ptr, size);

        // Set debug name
        PhxDX11UtlSetDebugName.Set(shader, debugName);
    }

    private PhxDX11ComputeShader()
    {
    }

    public void Dispose()
    {
        // The disposed flag makes repeated calls, including the finalizer's, do nothing.
        if (disposed) return;
        disposed = true;
        if (shader != null)
        {
            shader.Dispose();
            shader = null;
        }
    }

    ~PhxDX11ComputeShader()
    {
        Dispose();
    }

    #endregion
}
