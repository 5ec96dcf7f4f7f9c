// The pieces of 011's C++/CLI wrapper library (namespace Phx.Components.Native) that are in no
// file, which its PhxDX11 and PhxDX9 wrappers and the fabric view (026 DXInterface and
// PatternRenderer) use: the primitive kinds of the rendering buffers (with the names the fabric
// view, written for another version of the renderer, gives them), the vertex input formats, the
// buffer interfaces, the vertex shader and unordered access view wrappers, the size and debug
// name helpers, the view transformation, and the entry to the system's Direct3D 9Ex through which
// a render target offers WPF its shared surface. The view transformation is plain C#: the scene
// rectangle fitted to the viewport at zoom level 0, a square root of two per level up to 20, the
// translation and the inverted view's Y rotation (chosen, no file gives them). The layer under the
// wrappers is the stand-in in stubs/NativeEngines/DirectX.
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.InteropServices;
using Phx.Components.Native.DirectX.Direct3D11;
using Phx.Infrastructure.Graphics;

namespace Phx.Components.Native
{
    /// <summary>
    /// The primitive kinds of the rendering buffers. The three patch kinds are drawn as patches of
    /// four control points and differ in the hull and domain shaders bound with them.
    /// </summary>
    public enum PhxDX11PrimitiveTopologyKind
    {
        FourControlPointPatchList,
        FourControlPointPatchListSpline,
        FourControlPointPatchListLine,
        TriangleStrip,
        TriangleList,
        LineList,
        PointList,

        // The names the fabric view gives the kinds. Its curve buffers are filled through
        // AppendData4 and AppendDataSpline and drawn with its spline hull and domain shaders; its
        // spline clipper buffers with its line shaders.
        PrimitiveTopologyBezier3 = FourControlPointPatchListSpline,
        PrimitiveTopologySplineClipper = FourControlPointPatchListLine,
        PrimitiveTopologyTriangleStrip = TriangleStrip,
        PrimitiveTopologyTriangleList = TriangleList,
        PrimitiveTopologyLinelist = LineList,
        PrimitiveTopologyPointlist = PointList,
    }

    /// <summary>The formats of vertex input elements; each value is the DXGI format it names.</summary>
    public enum InputFormat
    {
        RGBA32_FLOAT = 2,
        RGB32_FLOAT = 6,
        RG32_FLOAT = 16,
        RGBA8_UNORM = 28,
        R32_FLOAT = 41,
        R32_UINT = 42,
    }

    /// <summary>Whether an input element is read per vertex or per instance (the Direct3D values).</summary>
    public enum InputClassification
    {
        InputPerVertexData = 0,
        InputPerInstanceData = 1,
    }

    /// <summary>A buffer of primitives that the device draws, as pairs of vertex and index buffers.</summary>
    public interface IPhxDX11RenderingBuffer
    {
        PhxDX11PrimitiveTopologyKind PrimitiveTopology { get; }

        int TotalDataCount { get; }

        IEnumerable<int> Tags { get; }

        uint SizeOfVertex { get; }

        int GetNumBuffers();

        PhxDX11RenderingBufferPair GetBuffer(int index);

        void SurroundingCube(ref FloatVector3d min, ref FloatVector3d max);

        void Dispose();
    }

    /// <summary>A vertex buffer drawn through index buffers.</summary>
    public interface IPhxDX11VertexBuffer
    {
        D3DBuffer vb { get; }

        uint SizeOfVertex { get; }
    }

    /// <summary>An index buffer into a vertex buffer.</summary>
    public interface IPhxDX11IndexBuffer
    {
        D3DBuffer ib { get; }

        uint SizeOfIndex { get; }

        uint IndexCount { get; }
    }

    /// <summary>A constant buffer the shaders read.</summary>
    public interface IPhxDX11ConstantBuffer
    {
        D3DBuffer DxBuffer { get; }
    }

    /// <summary>One chunk of a rendering buffer: its vertices, its 16-bit indices and their count.</summary>
    public class PhxDX11RenderingBufferPair
    {
        public D3DBuffer vb;
        public D3DBuffer ib;
        public uint IndexCount;
        // Position in the appended data of the chunk's first vertex.
        public int FirstVertex;
    }

    public class PhxDX11VertexShader : IDisposable
    {
        private bool disposed = false;

        internal VertexShader shader;

        private PhxDX11VertexShader()
        {
        }

        internal PhxDX11VertexShader(VertexShader shader)
        {
            this.shader = shader;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            if (shader != null)
            {
                shader.Dispose();
                shader = null;
            }
        }

        ~PhxDX11VertexShader()
        {
            this.Dispose();
        }
    }

    /// <summary>
    /// Owns one unordered access view. Dispose is internal, so outside this assembly the view is
    /// released only by the finalizer.
    /// </summary>
    public class PhxDX11UAV
    {
        bool disposed = false;
        internal UnorderedAccessView uav;
        PhxDX11Device dev;

        internal PhxDX11UAV(PhxDX11Device dev, UnorderedAccessView uav)
        {
            this.uav = uav;
            this.dev = dev;
        }

        internal void Dispose()
        {
            if (disposed)
                return;

            disposed = true;

            if (uav != null)
            {
                uav.Dispose();
                uav = null;
            }

            dev = null;
        }

        ~PhxDX11UAV()
        {
            this.Dispose();
        }
    }

    /// <summary>The size in bytes of a value type as native code lays it out.</summary>
    public static class PhxUtlSizeOfValueType
    {
        public static uint SizeOfStruct(Type type) => (uint)Marshal.SizeOf(type);
    }

    /// <summary>Names an object for graphics debugging tools; a missing object is skipped.</summary>
    internal static class PhxDX11UtlSetDebugName
    {
        internal static void Set(DeviceChild child, string name)
        {
            if (child != null)
                child.DebugName = name;
        }
    }

    /// <summary>
    /// The view transformation of the fabric view: the scene rectangle fills the viewport at zoom
    /// level 0 (centred, aspect kept), each level zooms by the square root of two (levels 0 to
    /// 20), the translation moves the scene against the viewport centre in world units, and a
    /// rotation about the Y axis (the inverted view) turns X. Screen Y runs down, world Y up.
    /// </summary>
    public class PhxDX11Transformation : IDisposable
    {
        private const float MaxZoomLevel = 20;

        private uint viewportWidth = 1;
        private uint viewportHeight = 1;
        private float sceneMinX, sceneMaxX = 1, sceneMinY, sceneMaxY = 1;
        private float zoomLevel;
        private float translationX, translationY;
        private float yRotation;

        public void SetViewportPixelSize(uint width, uint height)
        {
            viewportWidth = Math.Max(1u, width);
            viewportHeight = Math.Max(1u, height);
        }

        public void GetViewportPixelSize(out uint width, out uint height)
        {
            width = viewportWidth;
            height = viewportHeight;
        }

        public void SetSceneRectangle(float minX, float maxX, float minY, float maxY)
        {
            sceneMinX = Math.Min(minX, maxX);
            sceneMaxX = Math.Max(minX, maxX);
            sceneMinY = Math.Min(minY, maxY);
            sceneMaxY = Math.Max(minY, maxY);
        }

        public float GetZoomLevel() => zoomLevel;

        /// <summary>
        /// Sets the zoom level (0 to 20) and moves the scene so that the world point lies at the
        /// screen point; false when the level is outside.
        /// </summary>
        public bool SetZoomLevel(float level, Vector3 posInWorldCoordinates, Vector3 posInScreenCoordinates)
        {
            if (level < 0 || level > MaxZoomLevel)
            {
                return false;
            }
            zoomLevel = level;
            KeepAt(posInWorldCoordinates.X, posInWorldCoordinates.Y, posInScreenCoordinates.X, posInScreenCoordinates.Y);
            return true;
        }

        /// <summary>
        /// Zooms by the given number of levels around the world point, which stays where it is on
        /// the screen; false when the level does not change.
        /// </summary>
        public bool Zoom(int levels, float cx, float cy)
        {
            var level = Math.Clamp(zoomLevel + levels, 0, MaxZoomLevel);
            if (level == zoomLevel)
            {
                return false;
            }
            var screen = default(Vector3);
            TransformWorldToScreen(new Vector3(cx, cy, 0), ref screen);
            zoomLevel = level;
            KeepAt(cx, cy, screen.X, screen.Y);
            return true;
        }

        public void SetTranslation(float x, float y)
        {
            translationX = x;
            translationY = y;
        }

        public void GetTranslation(out float x, out float y)
        {
            x = translationX;
            y = translationY;
        }

        public void Translate(float x, float y)
        {
            translationX += x;
            translationY += y;
        }

        public float GetYRotation() => yRotation;

        public void SetYRotation(float rotation) => yRotation = rotation;

        /// <summary>
        /// Subdivisions per curve segment: 4 at zoom level 0, doubling every four levels, at most
        /// 64 (the hardware limit).
        /// </summary>
        public float GetTesselatioonFactor() => Math.Min(64f, 4f * MathF.Pow(2f, zoomLevel / 4f));

        public void TransformWorldToScreen(Vector3 world, ref Vector3 screen)
        {
            var m = WorldToScreen();
            screen = Vector3.Transform(world, m);
        }

        public void TransformScreenToWorld(Vector3 screen, ref Vector3 world)
        {
            Matrix4x4.Invert(WorldToScreen(), out var m);
            world = Vector3.Transform(screen, m);
            world.Z = 0;
        }

        /// <summary>
        /// World to clip space (X and Y from -1 to 1, Y up), transposed as the shaders' constant
        /// buffer takes it.
        /// </summary>
        public Matrix4x4 GetTransposedWorldMatrix()
        {
            var toClip = Matrix4x4.CreateScale(2f / viewportWidth, -2f / viewportHeight, 1f) * Matrix4x4.CreateTranslation(-1f, 1f, 0f);
            return Matrix4x4.Transpose(WorldToScreen() * toClip);
        }

        public void Dispose()
        {
        }

        private float Scale()
        {
            var width = Math.Max(sceneMaxX - sceneMinX, float.Epsilon);
            var height = Math.Max(sceneMaxY - sceneMinY, float.Epsilon);
            var fit = Math.Min(viewportWidth / width, viewportHeight / height);
            return fit * MathF.Pow(2f, zoomLevel / 2f);
        }

        /// <summary>Row vectors: world point times this matrix gives the pixel position.</summary>
        private Matrix4x4 WorldToScreen()
        {
            var centre = new Vector3((sceneMinX + sceneMaxX) / 2f, (sceneMinY + sceneMaxY) / 2f, 0f);
            var scale = Scale();
            return Matrix4x4.CreateTranslation(-centre)
                * Matrix4x4.CreateRotationY(yRotation)
                * Matrix4x4.CreateTranslation(translationX, translationY, 0f)
                * Matrix4x4.CreateScale(scale, -scale, 1f)
                * Matrix4x4.CreateTranslation(viewportWidth / 2f, viewportHeight / 2f, 0f);
        }

        /// <summary>Sets the translation so that the world point is shown at the screen point.</summary>
        private void KeepAt(float worldX, float worldY, float screenX, float screenY)
        {
            translationX = 0;
            translationY = 0;
            var at = default(Vector3);
            TransformWorldToScreen(new Vector3(worldX, worldY, 0), ref at);
            var scale = Scale();
            translationX = (screenX - at.X) / scale;
            translationY = -(screenY - at.Y) / scale;
        }
    }

    internal static partial class PhxDX9ComInterface
    {
        public const int D3DCREATE_FPU_PRESERVE = 0x2;
        public const int D3DCREATE_MULTITHREADED = 0x4;
        public const int D3DCREATE_HARDWARE_VERTEXPROCESSING = 0x40;

        public enum D3DDEVTYPE
        {
            D3DDEVTYPE_HAL = 1,
        }

        // The Direct3D 9 interfaces. Their methods are reached through their vtable slots
        // (GetComMethod), so they declare none.
        [ComImport, Guid("02177241-69FC-400C-8FF1-93A44DF6861D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IDirect3D9Ex
        {
        }

        [ComImport, Guid("B18B10CE-2649-405A-870F-95F777D4313A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IDirect3DDevice9Ex
        {
        }

        [ComImport, Guid("85C31227-3DE5-4F00-9B3A-F11AC38C18B5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IDirect3DTexture9
        {
        }

        [ComImport, Guid("0CFBAF3A-9FF6-429A-99B3-A2796AF8B89B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IDirect3DSurface9
        {
        }
    }

    /// <summary>
    /// The system's Direct3D 9Ex, which creates the device that opens a render target's texture as
    /// the surface WPF shows.
    /// </summary>
    internal sealed class PhxDX9Direct3D9Ex : IDisposable
    {
        private const uint D3D_SDK_VERSION = 32;

        private PhxDX9ComInterface.IDirect3D9Ex comObject;
        private PhxDX9ComInterface.CreateDeviceEx createDeviceEx;

        [DllImport("d3d9.dll")]
        private static extern int Direct3DCreate9Ex(uint SDKVersion, out PhxDX9ComInterface.IDirect3D9Ex ppD3D);

        private PhxDX9Direct3D9Ex(PhxDX9ComInterface.IDirect3D9Ex direct3D)
        {
            comObject = direct3D;
            // Vtable slot 20 of the Direct3D 9Ex interface is CreateDeviceEx.
            PhxDX9ComInterface.GetComMethod(comObject, 20, out createDeviceEx);
        }

        ~PhxDX9Direct3D9Ex()
        {
            Release();
        }

        public static PhxDX9Direct3D9Ex Create()
        {
            Marshal.ThrowExceptionForHR(Direct3DCreate9Ex(D3D_SDK_VERSION, out var direct3D));
            return new PhxDX9Direct3D9Ex(direct3D);
        }

        public void Dispose()
        {
            Release();
            GC.SuppressFinalize(this);
        }

        public PhxDX9Direct3DDevice9Ex CreateDeviceEx(
            UInt32 adapter,
            PhxDX9ComInterface.D3DDEVTYPE deviceType,
            IntPtr hFocusWindow,
            Int32 behaviorFlags,
            PhxDX9ComInterface.D3DPRESENT_PARAMETERS presentationParameters,
            PhxDX9ComInterface.D3DDISPLAYMODEEX fullscreenDisplayMode
        )
        {
            PhxDX9ComInterface.IDirect3DDevice9Ex device = null;
            Marshal.ThrowExceptionForHR(
                createDeviceEx(comObject, adapter, (int)deviceType, hFocusWindow, behaviorFlags,
                    ref presentationParameters, fullscreenDisplayMode, out device));
            return new PhxDX9Direct3DDevice9Ex(device);
        }

        private void Release()
        {
            if (comObject != null)
            {
                Marshal.ReleaseComObject(comObject);
                comObject = null;
                createDeviceEx = null;
            }
        }
    }
}
