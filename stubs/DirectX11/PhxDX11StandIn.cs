// Stand-in for the DirectX 11 renderer of the fabric view (the C++/CLI wrappers PhxDX11* of 011,
// which stay out because they call the native renderer, and the native types they rest on). It is
// no renderer: it draws nothing and has no GPU. It takes every call the fabric view's DXInterface
// and PatternRenderer make, keeps the data handed to it (vertex data, its bounds and tags), does
// the view transformation (scene rectangle, viewport, zoom, translation, inversion) in plain C#
// and reports DirectX feature level 11, the level of the calls it takes. Render targets hold no
// image: no shared surface, and the knitting element index target reads 0 ("no element") inside
// it. The core builds this file; the README names it.
using System;
using System.Collections.Generic;
using System.Numerics;
using Phx.Infrastructure.Graphics;

namespace Phx.Components.Native
{
    /// <summary>The primitive kinds of the rendering buffers (the names the fabric view uses).</summary>
    public enum PhxDX11PrimitiveTopologyKind
    {
        PrimitiveTopologyTriangleStrip,
        PrimitiveTopologyTriangleList,
        PrimitiveTopologyLinelist,
        PrimitiveTopologyPointlist,
        PrimitiveTopologyBezier3,
        PrimitiveTopologySplineClipper,
    }

    /// <summary>The formats of vertex input elements.</summary>
    public enum InputFormat
    {
        R32_FLOAT,
        R32_UINT,
        RG32_FLOAT,
        RGB32_FLOAT,
        RGBA32_FLOAT,
        RGBA8_UNORM,
    }

    /// <summary>Whether an input element is read per vertex or per instance.</summary>
    public enum InputClassification
    {
        InputPerVertexData,
        InputPerInstanceData,
    }

    /// <summary>A buffer of primitives that the device draws.</summary>
    public interface IPhxDX11RenderingBuffer
    {
        PhxDX11PrimitiveTopologyKind PrimitiveTopology { get; }

        int TotalDataCount { get; }

        IEnumerable<int> Tags { get; }

        void SurroundingCube(ref FloatVector3d min, ref FloatVector3d max);

        void Dispose();
    }

    /// <summary>A vertex buffer drawn through index buffers.</summary>
    public interface IPhxDX11VertexBuffer
    {
    }

    /// <summary>An index buffer into a vertex buffer.</summary>
    public interface IPhxDX11IndexBuffer
    {
    }

    /// <summary>A constant buffer the shaders read.</summary>
    public interface IPhxDX11ConstantBuffer
    {
    }

    /// <summary>
    /// The device. It keeps the state set on it and counts what it is asked to draw; it draws
    /// nothing.
    /// </summary>
    public class PhxDX11Device : IDisposable
    {
        /// <summary>D3D_FEATURE_LEVEL_11_0.</summary>
        private const int FeatureLevel11 = 0xB000;

        private PhxDX11RenderingStatistics activeStatistics;

        public static int GetDirectXVersion() => FeatureLevel11;

        public static PhxDX11Device CreateDevice() => new PhxDX11Device();

        public uint ViewportWidth { get; private set; }

        public uint ViewportHeight { get; private set; }

        public PhxDX11ShaderSet ActiveShaderSet { get; private set; }

        public PhxDX11RenderTarget RenderTarget { get; private set; }

        public PhxDX11RenderTarget RenderTarget1 { get; private set; }

        public PhxDX11Texture Texture { get; private set; }

        public PhxDX11SamplerState SamplerState { get; private set; }

        public IPhxDX11ConstantBuffer ConstantBuffer { get; private set; }

        public bool? Wireframe { get; private set; }

        public bool? WriteableZBuffer { get; private set; }

        public PhxDX11RenderTarget CreateRenderTargetRGBA(uint width, uint height, uint numSamples) => new PhxDX11RenderTarget(width, height);

        public PhxDX11RenderTarget CreateRenderTargetUINT(uint width, uint height) => new PhxDX11RenderTarget(width, height);

        public PhxDX11PixelShader CreatePixelShader(int id, string debugName) => new PhxDX11PixelShader();

        public PhxDX11HullShader CreateHullShader(int id, string debugName) => new PhxDX11HullShader();

        public PhxDX11DomainShader CreateDomainShader(int id, string debugName) => new PhxDX11DomainShader();

        public PhxDX11GeometryShader CreateGeometryShader(int id, string debugName) => new PhxDX11GeometryShader();

        public PhxDX11VertexShader CreateVertexShader(int id, string debugName) => new PhxDX11VertexShader();

        public bool CreateVertexShader(int id, IEnumerable<PhxDX11InputElementDescription> inputElementDescriptions, string vsDebugName, string ilDebugName, ref PhxDX11VertexShader vs, ref PhxDX11InputLayout il)
        {
            vs = new PhxDX11VertexShader();
            il = new PhxDX11InputLayout(inputElementDescriptions);
            return true;
        }

        public PhxDX11ConstantBuffer<CBType> CreateConstantBuffer<CBType>() where CBType : struct => new PhxDX11ConstantBuffer<CBType>();

        public PhxDX11Texture CreateTexture(uint sx, uint sy, uint[] initData) => new PhxDX11Texture(sx, sy, initData);

        public PhxDX11SamplerState CreateSamplerState() => new PhxDX11SamplerState();

        public PhxDX11RenderingStatistics CreateStatistics() => new PhxDX11RenderingStatistics(this);

        public void SetViewport(uint width, uint height)
        {
            ViewportWidth = width;
            ViewportHeight = height;
        }

        public void SetRasterizerState(bool wireframe) => Wireframe = wireframe;

        public void ClearRasterizerState() => Wireframe = null;

        public void SetDepthStencilState(bool writeableZBuffer) => WriteableZBuffer = writeableZBuffer;

        public void ClearDepthStencilState() => WriteableZBuffer = null;

        public void SetActiveConstantBuffer(IPhxDX11ConstantBuffer cb) => ConstantBuffer = cb;

        public void SetActiveShaderSet(PhxDX11ShaderSet shaders) => ActiveShaderSet = shaders;

        public void SetRenderTarget(PhxDX11RenderTarget target) => RenderTarget = target;

        public void SetRenderTarget1(PhxDX11RenderTarget target) => RenderTarget1 = target;

        public void SetSamplerState(PhxDX11SamplerState state) => SamplerState = state;

        public void SetTexture(PhxDX11Texture texture) => Texture = texture;

        /// <summary>Counts the buffer's vertices for a running statistics query.</summary>
        public void RenderBuffer(IPhxDX11RenderingBuffer buf)
        {
            if (buf != null && activeStatistics != null)
            {
                activeStatistics.InputAssemblerVertices += (ulong)buf.TotalDataCount;
            }
        }

        public void RenderIndexed(IPhxDX11VertexBuffer vb, IPhxDX11IndexBuffer ib)
        {
        }

        public void WaitForRenderingCompletion()
        {
        }

        public void Dispose()
        {
            ActiveShaderSet = null;
            RenderTarget = null;
            RenderTarget1 = null;
            Texture = null;
            SamplerState = null;
            ConstantBuffer = null;
        }

        internal void BeginStatistics(PhxDX11RenderingStatistics statistics) => activeStatistics = statistics;

        internal void EndStatistics(PhxDX11RenderingStatistics statistics)
        {
            if (activeStatistics == statistics)
            {
                activeStatistics = null;
            }
        }
    }

    /// <summary>
    /// What the device was asked to draw between Begin and End: the vertices handed to it. No
    /// shader runs, so the shader counters stay 0.
    /// </summary>
    public class PhxDX11RenderingStatistics : IDisposable
    {
        public ulong InputAssemblerVertices;
        public ulong InputAssemblerPrimitives;
        public ulong GeometryShaderPrimitives;
        public ulong PixelShaderInvocations;

        private PhxDX11Device dev;

        internal PhxDX11RenderingStatistics(PhxDX11Device dev)
        {
            this.dev = dev;
        }

        public void BeginStatisticsQuery()
        {
            InputAssemblerVertices = 0;
            dev?.BeginStatistics(this);
        }

        public void EndStatisticsQuery()
        {
            dev?.EndStatistics(this);
        }

        public void Dispose()
        {
            dev?.EndStatistics(this);
            dev = null;
        }
    }

    /// <summary>
    /// The vertex data of primitives of one kind, with the tags of what they show and the box
    /// around their coordinates.
    /// </summary>
    public class PhxDX11RenderingBuffer<VType> : IDisposable, IPhxDX11RenderingBuffer
        where VType : struct
    {
        public delegate FloatVector3d ExtractCoordinate(VType t);

        private readonly ExtractCoordinate extCoord;
        private readonly HashSet<int> tags = new HashSet<int>();
        private List<VType> vertices = new List<VType>();
        private FloatVector3d minCoord = new FloatVector3d(float.MaxValue, float.MaxValue, float.MaxValue);
        private FloatVector3d maxCoord = new FloatVector3d(float.MinValue, float.MinValue, float.MinValue);
        private bool sealed_;

        public PhxDX11RenderingBuffer(PhxDX11Device dev, PhxDX11PrimitiveTopologyKind primitiveTopology, ExtractCoordinate extCoord)
        {
            PrimitiveTopology = primitiveTopology;
            this.extCoord = extCoord;
        }

        public PhxDX11PrimitiveTopologyKind PrimitiveTopology { get; }

        public int TotalDataCount => vertices?.Count ?? 0;

        public IEnumerable<int> Tags => tags;

        /// <summary>Appends patches of four vertices.</summary>
        public void AppendData4(VType[] v, int count, IEnumerable<int> tags) => Append(v, count, tags);

        /// <summary>Appends the points of a spline.</summary>
        public void AppendDataSpline(VType[] v, int count, IEnumerable<int> tags) => Append(v, count, tags);

        /// <summary>Appends single points.</summary>
        public void AppendData1(VType[] v, int count) => Append(v, count, null);

        /// <summary>Appends lines of two vertices.</summary>
        public void AppendData2(VType[] v, int count) => Append(v, count, null);

        /// <summary>Ends the appending; the buffer is then only drawn or has its vertices replaced.</summary>
        public void SealBuffer() => sealed_ = true;

        /// <summary>
        /// Replaces all vertices by as many new ones (false, and nothing changed, for another
        /// count); the box is that of the new ones.
        /// </summary>
        public bool UpdateVertexData(VType[] v, int count)
        {
            if (vertices == null || count != vertices.Count || v.Length < count)
            {
                return false;
            }
            ResetBox();
            for (var i = 0; i < count; i++)
            {
                vertices[i] = v[i];
                Extend(v[i]);
            }
            return true;
        }

        public void SurroundingCube(ref FloatVector3d min, ref FloatVector3d max)
        {
            min = minCoord;
            max = maxCoord;
        }

        public void Dispose()
        {
            vertices = null;
        }

        private void Append(VType[] v, int count, IEnumerable<int> newTags)
        {
            if (sealed_ || vertices == null)
            {
                throw new InvalidOperationException("The rendering buffer is sealed.");
            }
            if (newTags != null)
            {
                foreach (var tag in newTags)
                {
                    tags.Add(tag);
                }
            }
            for (var i = 0; i < count; i++)
            {
                vertices.Add(v[i]);
                Extend(v[i]);
            }
        }

        private void ResetBox()
        {
            minCoord = new FloatVector3d(float.MaxValue, float.MaxValue, float.MaxValue);
            maxCoord = new FloatVector3d(float.MinValue, float.MinValue, float.MinValue);
        }

        private void Extend(VType v)
        {
            if (extCoord == null)
            {
                return;
            }
            var p = extCoord(v);
            minCoord = FloatVector3d.Min(minCoord, p);
            maxCoord = FloatVector3d.Max(maxCoord, p);
        }
    }

    /// <summary>
    /// A render target of the view's pixel size. Nothing is drawn into it: it offers no shared
    /// surface and every pixel inside it reads 0.
    /// </summary>
    public class PhxDX11RenderTarget : IDisposable
    {
        public delegate void ProcessImageCallback(IntPtr buffer, uint width, uint height, uint format);

        private readonly uint width;
        private readonly uint height;

        public PhxDX11RenderTarget(uint width, uint height)
        {
            this.width = width;
            this.height = height;
        }

        public void CopyRenderingBufferToEchoBuffer()
        {
        }

        public void ResolveOversampling()
        {
        }

        public void Clear()
        {
        }

        public IntPtr GetSharedDX9Surface() => IntPtr.Zero;

        /// <summary>The pixel's value; uint.MaxValue outside the target.</summary>
        public uint ReadPixelAtPosition(uint x, uint y) => x >= width || y >= height ? uint.MaxValue : 0;

        public void Dispose()
        {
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

    /// <summary>A texture of 32-bit pixels.</summary>
    public class PhxDX11Texture : IDisposable
    {
        public PhxDX11Texture(uint width, uint height, uint[] pixels)
        {
            Width = width;
            Height = height;
            Pixels = (uint[])pixels.Clone();
        }

        public uint Width { get; }

        public uint Height { get; }

        public uint[] Pixels { get; private set; }

        public void Dispose() => Pixels = null;
    }

    /// <summary>The values of a constant buffer as last updated.</summary>
    public class PhxDX11ConstantBuffer<CBType> : IDisposable, IPhxDX11ConstantBuffer
        where CBType : struct
    {
        public CBType Values { get; private set; }

        public void UpdateValues(CBType val) => Values = val;

        public void Dispose()
        {
        }
    }

    /// <summary>One element of a vertex layout.</summary>
    public class PhxDX11InputElementDescription
    {
        public PhxDX11InputElementDescription(uint semanticIndex, InputFormat format, uint inputSlot, uint alignedByteOffset, InputClassification inputSlotClass, uint instanceDataStepRate, string semanticName)
        {
            SemanticIndex = semanticIndex;
            Format = format;
            InputSlot = inputSlot;
            AlignedByteOffset = alignedByteOffset;
            InputSlotClass = inputSlotClass;
            InstanceDataStepRate = instanceDataStepRate;
            SemanticName = semanticName;
        }

        public uint SemanticIndex { get; }

        public InputFormat Format { get; }

        public uint InputSlot { get; }

        public uint AlignedByteOffset { get; }

        public InputClassification InputSlotClass { get; }

        public uint InstanceDataStepRate { get; }

        public string SemanticName { get; }
    }

    /// <summary>The vertex layout a vertex shader reads.</summary>
    public class PhxDX11InputLayout : IDisposable
    {
        public PhxDX11InputLayout(IEnumerable<PhxDX11InputElementDescription> elements)
        {
            Elements = new List<PhxDX11InputElementDescription>(elements);
        }

        public IReadOnlyList<PhxDX11InputElementDescription> Elements { get; }

        public void Dispose()
        {
        }
    }

    /// <summary>The shaders of one drawing pass (any but the vertex shader may be missing).</summary>
    public class PhxDX11ShaderSet : IDisposable
    {
        public PhxDX11ShaderSet(PhxDX11InputLayout il, PhxDX11VertexShader vs, PhxDX11HullShader hs, PhxDX11DomainShader ds, PhxDX11GeometryShader gs, PhxDX11PixelShader ps)
        {
            InputLayout = il;
            VertexShader = vs;
            HullShader = hs;
            DomainShader = ds;
            GeometryShader = gs;
            PixelShader = ps;
        }

        public PhxDX11InputLayout InputLayout { get; }

        public PhxDX11VertexShader VertexShader { get; }

        public PhxDX11HullShader HullShader { get; }

        public PhxDX11DomainShader DomainShader { get; }

        public PhxDX11GeometryShader GeometryShader { get; }

        public PhxDX11PixelShader PixelShader { get; }

        public void Dispose()
        {
        }
    }

    /// <summary>A vertex shader (no code: nothing runs it).</summary>
    public class PhxDX11VertexShader : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>A hull shader (no code: nothing runs it).</summary>
    public class PhxDX11HullShader : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>A domain shader (no code: nothing runs it).</summary>
    public class PhxDX11DomainShader : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>A geometry shader (no code: nothing runs it).</summary>
    public class PhxDX11GeometryShader : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>A pixel shader (no code: nothing runs it).</summary>
    public class PhxDX11PixelShader : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>A sampler state.</summary>
    public class PhxDX11SamplerState : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
