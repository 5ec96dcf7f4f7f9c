// Stand-in for the Direct3D 11 part of the renderer's managed DirectX layer
// (Phx.Components.Native.DirectX, C++/CLI over the system's Direct3D that no part holds), which
// the PhxDX11 wrappers of 011 call. It has no GPU and draws nothing: every resource is memory of
// its described size that keeps the initial data, updates and copies handed to it and gives them
// back through Map; render target views clear to their colour; draw calls run no shader and only
// count the vertices and primitives the input assembler would read for a running pipeline
// statistics query; queries are answered at once (an event query as reached, occlusion and
// stream output counts as 0, since nothing is drawn). Devices, states, shaders, layouts and views
// keep what they are created with, and the context keeps what is bound to it. The core builds
// this file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Native.DirectX.Direct3D;
using Phx.Components.Native.DirectX.Graphics;

namespace Phx.Components.Native.DirectX.Direct3D11
{
    /// <summary>The Direct3D 11 device; it creates the resources, states and shaders.</summary>
    public sealed class D3DDevice
    {
        private D3DDevice()
        {
            ImmediateContext = new DeviceContext();
        }

        /// <summary>The native device: none.</summary>
        public IntPtr NativeInterface => IntPtr.Zero;

        public DeviceContext ImmediateContext { get; }

        /// <summary>Feature level 11, the level of the calls the layer takes.</summary>
        public static FeatureLevel GetHighestHardwareSupportedVersion() => FeatureLevel.Level11;

        /// <summary>
        /// Every argument is ignored and creation always succeeds. Direct3D uses these arguments to
        /// choose the adapter and driver, and it fails when none of the listed feature levels is
        /// supported.
        /// </summary>
        public static D3DDevice CreateDevice(Adapter adapter, DriverType driverType, string softwareRasterizerLibrary, CreateDeviceOptions options, FeatureLevel[] featureLevels) => new D3DDevice();

        /// <summary>
        /// The description is not checked. Direct3D rejects a ByteWidth of 0 and a constant buffer
        /// whose ByteWidth is not a multiple of 16; here both give a buffer.
        /// </summary>
        public D3DBuffer CreateBuffer(BufferDescription description, params SubresourceData[] initialData) => new D3DBuffer(description, initialData);

        /// <summary>
        /// SampleDescription and MipLevels are ignored, so the texture holds one sample per texel
        /// and only its top level. Direct3D allocates every sample and mip level it is asked for.
        /// </summary>
        public Texture2D CreateTexture2D(Texture2DDescription description, params SubresourceData[] initialData) => new Texture2D(description, initialData);

        public RenderTargetView CreateRenderTargetView(D3DResource resource) => new RenderTargetView(resource);

        public DepthStencilView CreateDepthStencilView(D3DResource resource) => new DepthStencilView(resource);

        public ShaderResourceView CreateShaderResourceView(D3DResource resource) => new ShaderResourceView(resource);

        /// <summary>
        /// The description is ignored here, so the view covers the whole resource. A Direct3D view
        /// uses the format and mip range given in it.
        /// </summary>
        public ShaderResourceView CreateShaderResourceView(D3DResource resource, ShaderResourceViewDescription description) => new ShaderResourceView(resource);

        public UnorderedAccessView CreateUnorderedAccessView(D3DResource resource) => new UnorderedAccessView(resource);

        /// <summary>
        /// The bytecode is only copied, never checked. Direct3D fails to create a shader from
        /// bytecode that is not valid for that stage, and here that holds for every Create*Shader
        /// method.
        /// </summary>
        public VertexShader CreateVertexShader(IntPtr shaderBytecode, uint shaderBytecodeLength) => new VertexShader(shaderBytecode, shaderBytecodeLength);

        public HullShader CreateHullShader(IntPtr shaderBytecode, uint shaderBytecodeLength) => new HullShader(shaderBytecode, shaderBytecodeLength);

        public DomainShader CreateDomainShader(IntPtr shaderBytecode, uint shaderBytecodeLength) => new DomainShader(shaderBytecode, shaderBytecodeLength);

        public GeometryShader CreateGeometryShader(IntPtr shaderBytecode, uint shaderBytecodeLength) => new GeometryShader(shaderBytecode, shaderBytecodeLength);

        /// <summary>
        /// The declaration, buffer strides and rasterized stream are ignored, so nothing is ever
        /// written to the buffers bound for stream output.
        /// </summary>
        public GeometryShader CreateGeometryShaderWithStreamOutput(IntPtr shaderBytecode, uint shaderBytecodeLength, IEnumerable<StreamOutputDeclarationEntry> declaration, uint[] bufferStrides, uint rasterizedStream) => new GeometryShader(shaderBytecode, shaderBytecodeLength);

        public PixelShader CreatePixelShader(IntPtr shaderBytecode, uint shaderBytecodeLength) => new PixelShader(shaderBytecode, shaderBytecodeLength);

        public ComputeShader CreateComputeShader(IntPtr shaderBytecode, uint shaderBytecodeLength) => new ComputeShader(shaderBytecode, shaderBytecodeLength);

        /// <summary>
        /// The bytecode is ignored. Direct3D checks the elements against the vertex shader's input
        /// signature and fails when they do not match.
        /// </summary>
        public InputLayout CreateInputLayout(IEnumerable<InputElementDescription> inputElements, IntPtr shaderBytecode, uint shaderBytecodeLength) => new InputLayout(inputElements);

        public SamplerState CreateSamplerState(SamplerDescription description) => new SamplerState(description);

        public RasterizerState CreateRasterizerState(RasterizerDescription description) => new RasterizerState(description);

        public DepthStencilState CreateDepthStencilState(DepthStencilDescription description) => new DepthStencilState(description);

        public D3DQuery CreateQuery(QueryDescription description) => new D3DQuery(description);
    }

    /// <summary>The device context: keeps what is bound to its stages and runs the copies.</summary>
    public sealed class DeviceContext : DeviceChild
    {
        private readonly List<D3DQuery> runningQueries = new List<D3DQuery>();

        internal DeviceContext()
        {
            ClearState();
        }

        public InputAssemblerStage IA { get; private set; }

        public ShaderStage<VertexShader> VS { get; private set; }

        public ShaderStage<HullShader> HS { get; private set; }

        public ShaderStage<DomainShader> DS { get; private set; }

        public ShaderStage<GeometryShader> GS { get; private set; }

        public ShaderStage<PixelShader> PS { get; private set; }

        public ShaderStage<ComputeShader> CS { get; private set; }

        public StreamOutputStage SO { get; private set; }

        public RasterizerStage RS { get; private set; }

        public OutputMergerStage OM { get; private set; }

        /// <summary>Unbinds everything from every stage.</summary>
        public void ClearState()
        {
            IA = new InputAssemblerStage();
            VS = new ShaderStage<VertexShader>();
            HS = new ShaderStage<HullShader>();
            DS = new ShaderStage<DomainShader>();
            GS = new ShaderStage<GeometryShader>();
            PS = new ShaderStage<PixelShader>();
            CS = new ShaderStage<ComputeShader>();
            SO = new StreamOutputStage();
            RS = new RasterizerStage();
            OM = new OutputMergerStage();
        }

        /// <summary>Nothing is queued: every call is done when it returns.</summary>
        public void Flush()
        {
        }

        /// <summary>
        /// Runs no shader; the running pipeline statistics queries count the vertices the input
        /// assembler reads (one per index) and the primitives they make in the bound topology.
        /// </summary>
        public void DrawIndexed(uint indexCount, uint startIndexLocation, int baseVertexLocation)
        {
            // The index buffer, start index and base vertex are never read, and a strip has no
            // restart. For example, 36 indices in a triangle list count 12 primitives, and 5 in a
            // strip count 3. Only these two counters grow; every shader invocation counter stays
            // 0, unlike Direct3D.
            var primitives = IA.PrimitiveTopology switch
            {
                PrimitiveTopology.PointList => indexCount,
                PrimitiveTopology.LineList => indexCount / 2,
                PrimitiveTopology.TriangleList => indexCount / 3,
                PrimitiveTopology.TriangleStrip => indexCount < 3 ? 0 : indexCount - 2,
                PrimitiveTopology.PatchListWith4ControlPoints => indexCount / 4,
                _ => 0u,
            };
            foreach (var query in runningQueries.Where(q => q.Description.Query == Query.PipelineStatistics))
            {
                query.Statistics.InputAssemblerVertices += indexCount;
                query.Statistics.InputAssemblerPrimitives += primitives;
            }
        }

        /// <summary>Runs no compute shader.</summary>
        public void Dispatch(uint threadGroupCountX, uint threadGroupCountY, uint threadGroupCountZ)
        {
        }

        /// <summary>Replaces the resource's memory by as many bytes read from the data.</summary>
        public void UpdateSubresource(D3DResource destination, uint destinationSubresource, IntPtr data, uint rowPitch, uint depthPitch)
        {
            // The subresource and both pitches are ignored, and exactly the destination's byte
            // size is read from data as one block. Direct3D reads each row at rowPitch, so source
            // rows with padding land shifted here.
            Marshal.Copy(data, destination.Memory, 0, destination.Memory.Length);
        }

        public void CopyResource(D3DResource destination, D3DResource source)
        {
            // The shorter length is copied with no check that the resources match. Direct3D
            // requires both resources to have the same type and dimensions.
            Buffer.BlockCopy(source.Memory, 0, destination.Memory, 0, Math.Min(source.Memory.Length, destination.Memory.Length));
        }

        /// <summary>Copies the box of the source (texels, or bytes of a buffer) to the position in the destination.</summary>
        public void CopySubresourceRegion(D3DResource destination, uint destinationSubresource, uint destinationX, uint destinationY, uint destinationZ, D3DResource source, uint sourceSubresource, Box sourceBox)
        {
            // Both subresource indices, destinationZ and the box's front and back are ignored, and
            // rows are cut at the end of either memory. For example, a source 8 texels wide (row
            // pitch 32) with a box from (2,1) to (5,3) copies 12 bytes per row, the first row from
            // byte 40.
            var elementSize = source.ElementSize;
            for (var y = sourceBox.Top; y < sourceBox.Bottom; y++)
            {
                var from = (long)y * source.RowPitch + sourceBox.Left * elementSize;
                var to = (long)(destinationY + y - sourceBox.Top) * destination.RowPitch + destinationX * elementSize;
                var count = Math.Min((long)(sourceBox.Right - sourceBox.Left) * elementSize, Math.Min(source.Memory.Length - from, destination.Memory.Length - to));
                if (count > 0)
                {
                    Buffer.BlockCopy(source.Memory, (int)from, destination.Memory, (int)to, (int)count);
                }
            }
        }

        /// <summary>Resources hold one sample per texel here, so resolving is a copy.</summary>
        public void ResolveSubresource(D3DResource destination, uint destinationSubresource, D3DResource source, uint sourceSubresource, Format format)
        {
            CopyResource(destination, source);
        }

        /// <summary>Fills the view's texels with the colour in the texture's format.</summary>
        public void ClearRenderTargetView(RenderTargetView view, ColorRgba color)
        {
            static uint Unorm(float v) => (uint)MathF.Round(Math.Clamp(v, 0f, 1f) * 255f);
            // The whole resource is cleared, not only the view's slice, and a view of a buffer
            // fails the Texture2D cast. R32_UInt takes red converted to uint. Any other unnamed
            // format is packed as R8G8B8A8, so opaque red (1,0,0,1) gives 0xFF0000FF. Direct3D
            // converts the colour to the view's real format.
            var texels = MemoryMarshal.Cast<byte, uint>(view.Resource.Memory.AsSpan());
            switch (((Texture2D)view.Resource).Description.Format)
            {
                case Format.R32_UInt:
                    texels.Fill((uint)color.Red);
                    break;
                case Format.B8G8R8A8_UNorm:
                    texels.Fill(Unorm(color.Alpha) << 24 | Unorm(color.Red) << 16 | Unorm(color.Green) << 8 | Unorm(color.Blue));
                    break;
                default:
                    texels.Fill(Unorm(color.Alpha) << 24 | Unorm(color.Blue) << 16 | Unorm(color.Green) << 8 | Unorm(color.Red));
                    break;
            }
        }

        /// <summary>Sets the depth (low 24 bits) and/or stencil (high 8 bits) of every texel.</summary>
        public void ClearDepthStencilView(DepthStencilView view, ClearOptions options, float depth, byte stencil)
        {
            // Every texel is packed as 24-bit depth with an 8-bit stencil, whatever the texture's
            // format. A depth of 0.5 rounds 8388607.5 to 8388608 (0x800000). Direct3D stores the
            // depth in the view's own format.
            var texels = MemoryMarshal.Cast<byte, uint>(view.Resource.Memory.AsSpan());
            for (var i = 0; i < texels.Length; i++)
            {
                if ((options & ClearOptions.Depth) != 0)
                {
                    texels[i] = (texels[i] & 0xFF000000) | (uint)MathF.Round(Math.Clamp(depth, 0f, 1f) * 0xFFFFFF);
                }
                if ((options & ClearOptions.Stencil) != 0)
                {
                    texels[i] = (texels[i] & 0x00FFFFFF) | (uint)stencil << 24;
                }
            }
        }

        /// <summary>The resource's memory; it stays where it is until the resource is disposed.</summary>
        public MappedSubresource Map(D3DResource resource, uint subresource, Map mapType, MapOptions options)
        {
            // The map type, options and subresource are ignored, so any resource maps for reading.
            // Direct3D fails to map a resource created without the matching CPU access.
            return new MappedSubresource
            {
                Data = Marshal.UnsafeAddrOfPinnedArrayElement(resource.Memory, 0),
                RowPitch = resource.RowPitch,
                DepthPitch = (uint)resource.Memory.Length,
            };
        }

        public void Unmap(D3DResource resource, uint subresource)
        {
        }

        public void Begin(Asynchronous asynchronous)
        {
            // Here Begin also starts an event query. Direct3D takes only End for an event query.
            var query = (D3DQuery)asynchronous;
            query.Statistics = default;
            runningQueries.Add(query);
        }

        public void End(Asynchronous asynchronous)
        {
            runningQueries.Remove((D3DQuery)asynchronous);
        }

        /// <summary>S_OK (0): every query's data is there at once; it is written when asked for.</summary>
        public int GetData(Asynchronous asynchronous, IntPtr data, uint dataSize, uint options)
        {
            if (data != IntPtr.Zero)
            {
                var bytes = ((D3DQuery)asynchronous).GetResult();
                Marshal.Copy(bytes, 0, data, (int)Math.Min(dataSize, (uint)bytes.Length));
            }
            return 0;
        }
    }

    /// <summary>What is bound to the input assembler.</summary>
    public sealed class InputAssemblerStage
    {
        public VertexBuffer[] VertexBuffers { get; } = new VertexBuffer[32];

        public IndexBuffer IndexBuffer { get; set; }

        public InputLayout InputLayout { get; set; }

        public PrimitiveTopology PrimitiveTopology { get; set; }

        public void SetVertexBuffer(uint startSlot, VertexBuffer vertexBuffer) => VertexBuffers[startSlot] = vertexBuffer;

        public void SetVertexBuffers(uint startSlot, VertexBuffer[] vertexBuffers) => vertexBuffers.CopyTo(VertexBuffers, startSlot);
    }

    /// <summary>What is bound to one shader stage.</summary>
    public sealed class ShaderStage<TShader>
        where TShader : DeviceChild
    {
        public TShader Shader { get; private set; }

        public D3DBuffer[] ConstantBuffers { get; } = new D3DBuffer[14];

        public SamplerState[] Samplers { get; } = new SamplerState[16];

        public ShaderResourceView[] ShaderResources { get; } = new ShaderResourceView[128];

        public UnorderedAccessView[] UnorderedAccessViews { get; } = new UnorderedAccessView[8];

        public void SetShader(TShader shader) => Shader = shader;

        public void SetConstantBuffers(uint startSlot, D3DBuffer[] constantBuffers) => constantBuffers.CopyTo(ConstantBuffers, startSlot);

        public void SetSamplers(uint startSlot, SamplerState[] samplers) => samplers.CopyTo(Samplers, startSlot);

        public void SetShaderResources(uint startSlot, ShaderResourceView[] shaderResourceViews) => shaderResourceViews.CopyTo(ShaderResources, startSlot);

        public void SetShaderResource(uint slot, ShaderResourceView shaderResourceView) => ShaderResources[slot] = shaderResourceView;

        /// <summary>
        /// The initial counts are ignored. Direct3D uses them to set the hidden counters of append
        /// and counter buffer views.
        /// </summary>
        public void SetUnorderedAccessViews(uint startSlot, UnorderedAccessView[] unorderedAccessViews, uint[] initialCounts) => unorderedAccessViews.CopyTo(UnorderedAccessViews, startSlot);
    }

    /// <summary>The buffers bound for stream output.</summary>
    public sealed class StreamOutputStage
    {
        public D3DBuffer[] Targets { get; private set; } = new D3DBuffer[4];

        public uint[] Offsets { get; private set; } = new uint[4];

        public void SetTargets(D3DBuffer[] targets, uint[] offsets)
        {
            Targets = targets;
            Offsets = offsets;
        }
    }

    /// <summary>What is bound to the rasterizer.</summary>
    public sealed class RasterizerStage
    {
        public Viewport Viewport { get; private set; }

        public RasterizerState State { get; set; }

        public System.Drawing.Rectangle[] ScissorRects { get; set; }

        public void SetViewport(Viewport viewport) => Viewport = viewport;
    }

    /// <summary>The render target, depth target and depth stencil state bound to the output merger.</summary>
    public sealed class OutputMergerStage
    {
        public RenderTargetView RenderTargetView { get; private set; }

        public DepthStencilView DepthStencilView { get; private set; }

        public DepthStencilState DepthStencilState { get; private set; }

        public uint StencilReference { get; private set; }

        public void SetRenderTarget(RenderTargetView renderTargetView, DepthStencilView depthStencilView)
        {
            RenderTargetView = renderTargetView;
            DepthStencilView = depthStencilView;
        }

        public void SetDepthStencilStateAndReferenceValue(DepthStencilState state, uint stencilReference)
        {
            DepthStencilState = state;
            StencilReference = stencilReference;
        }
    }

    /// <summary>An object that belongs to the device, with the name debugging tools show for it.</summary>
    public class DeviceChild : IDisposable
    {
        public string DebugName { get; set; }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>
    /// Memory of the resource's size, allocated on first use at a fixed address. Every format the
    /// wrappers create textures in has 32 bits per texel.
    /// </summary>
    public abstract class D3DResource : DeviceChild
    {
        private byte[] memory;

        internal abstract uint RowPitch { get; }

        internal abstract uint ByteSize { get; }

        internal abstract uint ElementSize { get; }

        internal byte[] Memory => memory ??= GC.AllocateArray<byte>((int)ByteSize, pinned: true);

        /// <summary>The DXGI side of the resource.</summary>
        public T QueryInterface<T>()
            where T : Resource, new() => new T();

        /// <summary>
        /// Only the memory is dropped. A later use of Memory quietly allocates a new zeroed array,
        /// where Direct3D would have freed the resource.
        /// </summary>
        public override void Dispose() => memory = null;

        /// <summary>Copies the initial data, row by row at the given pitch (a buffer is one row).</summary>
        protected void Initialize(SubresourceData[] initialData, uint rows)
        {
            // Only the first SubresourceData is read, so further slices of an array texture start
            // zeroed, though Direct3D takes one entry per subresource. A null address is skipped
            // here instead of failing creation.
            if (initialData == null || initialData.Length == 0 || initialData[0].SystemMemory == IntPtr.Zero)
            {
                return;
            }
            var data = initialData[0];
            for (var y = 0u; y < rows; y++)
            {
                Marshal.Copy(data.SystemMemory + (int)(y * data.SystemMemoryPitch), Memory, (int)(y * RowPitch), (int)RowPitch);
            }
        }
    }

    public sealed class D3DBuffer : D3DResource
    {
        internal D3DBuffer(BufferDescription description, SubresourceData[] initialData)
        {
            Description = description;
            Initialize(initialData, 1);
        }

        public BufferDescription Description { get; }

        internal override uint RowPitch => Description.ByteWidth;

        internal override uint ByteSize => Description.ByteWidth;

        internal override uint ElementSize => 1;
    }

    public sealed class Texture2D : D3DResource
    {
        internal Texture2D(Texture2DDescription description, SubresourceData[] initialData)
        {
            Description = description;
            Initialize(initialData, description.Height);
        }

        public Texture2DDescription Description { get; }

        internal override uint RowPitch => Description.Width * ElementSize;

        /// <summary>
        /// An ArraySize of 0 counts as 1 here. Direct3D rejects an ArraySize of 0.
        /// </summary>
        internal override uint ByteSize => RowPitch * Description.Height * Math.Max(1u, Description.ArraySize);

        internal override uint ElementSize => 4;
    }

    /// <summary>A view of a resource.</summary>
    public abstract class View : DeviceChild
    {
        protected View(D3DResource resource)
        {
            Resource = resource;
        }

        public D3DResource Resource { get; }
    }

    public sealed class RenderTargetView : View
    {
        internal RenderTargetView(D3DResource resource)
            : base(resource)
        {
        }
    }

    public sealed class DepthStencilView : View
    {
        internal DepthStencilView(D3DResource resource)
            : base(resource)
        {
        }
    }

    public sealed class ShaderResourceView : View
    {
        internal ShaderResourceView(D3DResource resource)
            : base(resource)
        {
        }
    }

    public sealed class UnorderedAccessView : View
    {
        internal UnorderedAccessView(D3DResource resource)
            : base(resource)
        {
        }
    }

    /// <summary>A shader: its bytecode (nothing runs it).</summary>
    public abstract class Shader : DeviceChild
    {
        protected Shader(IntPtr bytecode, uint length)
        {
            Bytecode = new byte[length];
            Marshal.Copy(bytecode, Bytecode, 0, (int)length);
        }

        public byte[] Bytecode { get; }
    }

    public sealed class VertexShader : Shader
    {
        internal VertexShader(IntPtr bytecode, uint length)
            : base(bytecode, length)
        {
        }
    }

    public sealed class HullShader : Shader
    {
        internal HullShader(IntPtr bytecode, uint length)
            : base(bytecode, length)
        {
        }
    }

    public sealed class DomainShader : Shader
    {
        internal DomainShader(IntPtr bytecode, uint length)
            : base(bytecode, length)
        {
        }
    }

    public sealed class GeometryShader : Shader
    {
        internal GeometryShader(IntPtr bytecode, uint length)
            : base(bytecode, length)
        {
        }
    }

    public sealed class PixelShader : Shader
    {
        internal PixelShader(IntPtr bytecode, uint length)
            : base(bytecode, length)
        {
        }
    }

    public sealed class ComputeShader : Shader
    {
        internal ComputeShader(IntPtr bytecode, uint length)
            : base(bytecode, length)
        {
        }
    }

    /// <summary>The vertex layout a vertex shader reads.</summary>
    public sealed class InputLayout : DeviceChild
    {
        internal InputLayout(IEnumerable<InputElementDescription> elements)
        {
            Elements = elements.ToList();
        }

        public IReadOnlyList<InputElementDescription> Elements { get; }
    }

    public sealed class SamplerState : DeviceChild
    {
        internal SamplerState(SamplerDescription description) => Description = description;

        public SamplerDescription Description { get; }
    }

    public sealed class RasterizerState : DeviceChild
    {
        internal RasterizerState(RasterizerDescription description) => Description = description;

        public RasterizerDescription Description { get; }
    }

    public sealed class DepthStencilState : DeviceChild
    {
        internal DepthStencilState(DepthStencilDescription description) => Description = description;

        public DepthStencilDescription Description { get; }
    }

    /// <summary>A query or other object whose data the GPU delivers later.</summary>
    public abstract class Asynchronous : DeviceChild
    {
    }

    /// <summary>A query: event, occlusion, pipeline or stream output statistics.</summary>
    public sealed class D3DQuery : Asynchronous
    {
        internal QueryDataPipelineStatistics Statistics;

        internal D3DQuery(QueryDescription description) => Description = description;

        public QueryDescription Description { get; }

        /// <summary>The size of the query's data in bytes.</summary>
        public uint DataSize => Description.Query switch
        {
            Query.Event => sizeof(int),
            Query.Occlusion => sizeof(ulong),
            Query.PipelineStatistics => (uint)Marshal.SizeOf<QueryDataPipelineStatistics>(),
            _ => (uint)Marshal.SizeOf<QueryDataStreamOutputStatistics>(),
        };

        /// <summary>An event is reached (TRUE); no sample passes and no primitive is streamed out.</summary>
        internal byte[] GetResult()
        {
            var bytes = new byte[DataSize];
            if (Description.Query == Query.Event)
            {
                bytes[0] = 1;
            }
            else if (Description.Query == Query.PipelineStatistics)
            {
                MemoryMarshal.Write(bytes, in Statistics);
            }
            return bytes;
        }
    }

    /// <summary>A vertex buffer bound to an input slot.</summary>
    public sealed class VertexBuffer
    {
        public VertexBuffer(D3DBuffer buffer, uint stride, uint offset)
        {
            Buffer = buffer;
            Stride = stride;
            Offset = offset;
        }

        public D3DBuffer Buffer { get; }

        public uint Stride { get; }

        public uint Offset { get; }
    }

    /// <summary>The index buffer bound to the input assembler.</summary>
    public sealed class IndexBuffer
    {
        public IndexBuffer(D3DBuffer buffer, Format format, uint offset)
        {
            Buffer = buffer;
            Format = format;
            Offset = offset;
        }

        public D3DBuffer Buffer { get; }

        public Format Format { get; }

        public uint Offset { get; }
    }

    public struct BufferDescription
    {
        public uint ByteWidth { get; set; }

        public Usage Usage { get; set; }

        public BindingOptions BindingOptions { get; set; }

        public CpuAccessOptions CpuAccessOptions { get; set; }

        public MiscellaneousResourceOptions MiscellaneousResourceOptions { get; set; }

        public uint StructureByteStride { get; set; }
    }

    public struct Texture2DDescription
    {
        public uint Width { get; set; }

        public uint Height { get; set; }

        public uint MipLevels { get; set; }

        public uint ArraySize { get; set; }

        public Format Format { get; set; }

        public SampleDescription SampleDescription { get; set; }

        public Usage Usage { get; set; }

        public BindingOptions BindingOptions { get; set; }

        public CpuAccessOptions CpuAccessOptions { get; set; }

        public MiscellaneousResourceOptions MiscellaneousResourceOptions { get; set; }
    }

    /// <summary>Initial data: its address and, for a texture, the bytes from one row to the next.</summary>
    public struct SubresourceData
    {
        public IntPtr SystemMemory { get; set; }

        public uint SystemMemoryPitch { get; set; }

        public uint SystemMemorySlicePitch { get; set; }
    }

    public struct ShaderResourceViewDescription
    {
        public Format Format { get; set; }

        public ShaderResourceViewDimension ViewDimension { get; set; }

        public Texture2DShaderResourceView Texture2D { get; set; }
    }

    public struct Texture2DShaderResourceView
    {
        public uint MostDetailedMip { get; set; }

        public uint MipLevels { get; set; }
    }

    public struct InputElementDescription
    {
        public string SemanticName { get; set; }

        public uint SemanticIndex { get; set; }

        public Format Format { get; set; }

        public uint InputSlot { get; set; }

        public uint AlignedByteOffset { get; set; }

        public InputClassification InputSlotClass { get; set; }

        public uint InstanceDataStepRate { get; set; }
    }

    public struct StreamOutputDeclarationEntry
    {
        public uint StreamIndex { get; set; }

        public string SemanticName { get; set; }

        public uint SemanticIndex { get; set; }

        public byte StartComponent { get; set; }

        public byte ComponentCount { get; set; }

        public byte OutputSlot { get; set; }
    }

    public struct SamplerDescription
    {
        public Filter Filter { get; set; }

        public TextureAddressMode AddressU { get; set; }

        public TextureAddressMode AddressV { get; set; }

        public TextureAddressMode AddressW { get; set; }

        public ComparisonFunction ComparisonFunction { get; set; }

        public float MinimumLevelOfDetail { get; set; }

        public float MaximumLevelOfDetail { get; set; }
    }

    public struct RasterizerDescription
    {
        public FillMode FillMode { get; set; }

        public CullMode CullMode { get; set; }

        public bool FrontCounterclockwise { get; set; }

        public int DepthBias { get; set; }

        public float DepthBiasClamp { get; set; }

        public float SlopeScaledDepthBias { get; set; }

        public bool DepthClipEnable { get; set; }

        public bool ScissorEnable { get; set; }

        public bool MultisampleEnable { get; set; }

        public bool AntiAliasedLineEnable { get; set; }
    }

    public struct DepthStencilDescription
    {
        public bool DepthEnable { get; set; }

        public DepthWriteMask DepthWriteMask { get; set; }

        public ComparisonFunction DepthFunction { get; set; }

        public bool StencilEnable { get; set; }

        public StencilReadMask StencilReadMask { get; set; }

        public StencilWriteMask StencilWriteMask { get; set; }

        public DepthStencilOperationDescription FrontFace { get; set; }

        public DepthStencilOperationDescription BackFace { get; set; }
    }

    public struct DepthStencilOperationDescription
    {
        public StencilOperation StencilFailOperation { get; set; }

        public StencilOperation StencilDepthFailOperation { get; set; }

        public StencilOperation StencilPassOperation { get; set; }

        public ComparisonFunction StencilFunction { get; set; }
    }

    public struct QueryDescription
    {
        public Query Query { get; set; }

        public MiscellaneousQueryOptions MiscellaneousQueryOptions { get; set; }
    }

    /// <summary>The pipeline statistics in the order the GPU writes them.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct QueryDataPipelineStatistics
    {
        public ulong InputAssemblerVertices;
        public ulong InputAssemblerPrimitives;
        public ulong VertexShaderInvocations;
        public ulong GeometryShaderInvocations;
        public ulong GeometryShaderPrimitives;
        public ulong CInvocations;
        public ulong CPrimitives;
        public ulong PixelShaderInvocations;
        public ulong HullShaderInvocations;
        public ulong DomainShaderInvocations;
        public ulong ComputeShaderInvocations;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct QueryDataStreamOutputStatistics
    {
        public ulong PrimitiveWrittenCount;
        public ulong PrimitivesStorageNeeded;
    }

    public struct Viewport
    {
        public float TopLeftX { get; set; }

        public float TopLeftY { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public float MinDepth { get; set; }

        public float MaxDepth { get; set; }
    }

    /// <summary>A box of texels (or bytes of a buffer); right, bottom and back are exclusive.</summary>
    public struct Box
    {
        public uint Left { get; set; }

        public uint Top { get; set; }

        public uint Front { get; set; }

        public uint Right { get; set; }

        public uint Bottom { get; set; }

        public uint Back { get; set; }
    }

    public struct MappedSubresource
    {
        public IntPtr Data { get; set; }

        public uint RowPitch { get; set; }

        public uint DepthPitch { get; set; }
    }

    public enum Usage
    {
        Default = 0,
        Dynamic = 2,
        Staging = 3,
    }

    [Flags]
    public enum BindingOptions
    {
        None = 0,
        VertexBuffer = 0x1,
        IndexBuffer = 0x2,
        ConstantBuffer = 0x4,
        ShaderResource = 0x8,
        StreamOutput = 0x10,
        RenderTarget = 0x20,
        DepthStencil = 0x40,
        UnorderedAccess = 0x80,
    }

    [Flags]
    public enum CpuAccessOptions
    {
        None = 0,
        Write = 0x10000,
        Read = 0x20000,
    }

    [Flags]
    public enum MiscellaneousResourceOptions
    {
        None = 0,
        Shared = 0x2,
        BufferStructured = 0x40,
    }

    [Flags]
    public enum CreateDeviceOptions
    {
        None = 0,
    }

    public enum StandardMultisampleQualityLevels : uint
    {
        StandardMultisamplePattern = 0xFFFFFFFF,
    }

    public enum ShaderResourceViewDimension
    {
        Texture2D = 4,
    }

    public enum InputClassification
    {
        PerVertexData = 0,
        PerInstanceData = 1,
    }

    public enum Filter
    {
        MinMagMipLinear = 0x15,
    }

    public enum TextureAddressMode
    {
        Wrap = 1,
    }

    public enum ComparisonFunction
    {
        Never = 1,
        Less = 2,
        GreaterEqual = 7,
    }

    public enum FillMode
    {
        Wireframe = 2,
        Solid = 3,
    }

    public enum CullMode
    {
        None = 1,
    }

    public enum DepthWriteMask
    {
        Zero = 0,
        All = 1,
    }

    public enum StencilReadMask : byte
    {
        All = 0xFF,
    }

    public enum StencilWriteMask : byte
    {
        All = 0xFF,
    }

    public enum StencilOperation
    {
        Keep = 1,
        Decrement = 8,
    }

    public enum Query
    {
        Event = 0,
        Occlusion = 1,
        PipelineStatistics = 4,
        StreamOutputStatisticsStream0 = 8,
    }

    [Flags]
    public enum MiscellaneousQueryOptions
    {
        None = 0,
    }

    public enum Map
    {
        Read = 1,
    }

    [Flags]
    public enum MapOptions
    {
        None = 0,
    }

    [Flags]
    public enum ClearOptions
    {
        Depth = 0x1,
        Stencil = 0x2,
    }
}
