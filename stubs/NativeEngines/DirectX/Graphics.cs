// Stand-in for the DXGI and common parts of the renderer's managed DirectX layer
// (Phx.Components.Native.DirectX, C++/CLI over the system's DirectX that no part holds), which
// the PhxDX11 wrappers of 011 and the Direct3D 11 stand-in beside this file use: formats, sample
// descriptions, colours, feature levels and topologies, and a resource's DXGI side, which shares
// nothing (there is no GPU memory to share). The namespaces the wrappers import without taking a
// type from them hold an internal marker type each. The core builds this file.
using System;

namespace Phx.Components.Native.DirectX.Graphics
{
    /// <summary>The pixel and index formats the wrappers name (DXGI_FORMAT values).</summary>
    public enum Format
    {
        R8G8B8A8_UNorm = 28,
        R32_UInt = 42,
        D24_UNorm_S8_UInt = 45,
        R16_UInt = 57,
        B8G8R8A8_UNorm = 87,
    }

    /// <summary>Samples per pixel and their quality level.</summary>
    public struct SampleDescription
    {
        public SampleDescription(uint count, uint quality)
        {
            Count = count;
            Quality = quality;
        }

        public uint Count { get; set; }

        public uint Quality { get; set; }
    }

    /// <summary>A colour of four floats from 0 to 1.</summary>
    public struct ColorRgba
    {
        public ColorRgba(float red, float green, float blue, float alpha)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Alpha = alpha;
        }

        public float Red { get; }

        public float Green { get; }

        public float Blue { get; }

        public float Alpha { get; }
    }

    /// <summary>A graphics adapter to create a device on (none: the device takes the default one).</summary>
    public sealed class Adapter
    {
        private Adapter()
        {
        }
    }

    /// <summary>The DXGI side of a resource. Nothing is shared between devices: no shared handle.</summary>
    public class Resource : IDisposable
    {
        public IntPtr SharedHandle => IntPtr.Zero;

        public void Dispose()
        {
        }
    }
}

namespace Phx.Components.Native.DirectX.Direct3D
{
    /// <summary>The Direct3D feature levels the wrappers name (D3D_FEATURE_LEVEL values).</summary>
    public enum FeatureLevel
    {
        Level11 = 0xB000,
    }

    public enum DriverType
    {
        Hardware = 1,
    }

    /// <summary>How the input assembler joins vertices into primitives (D3D_PRIMITIVE_TOPOLOGY values).</summary>
    public enum PrimitiveTopology
    {
        PointList = 1,
        LineList = 2,
        TriangleList = 4,
        TriangleStrip = 5,
        PatchListWith4ControlPoints = 36,
    }
}

namespace Phx.Components.Native.DirectX.DXGI
{
    internal static class NamespaceMarker
    {
    }
}

namespace Phx.Components.Native.DirectX.Direct3D9
{
    internal static class NamespaceMarker
    {
    }
}

namespace Phx.Components.Native.DirectX.Direct3D10
{
    internal static class NamespaceMarker
    {
    }
}
