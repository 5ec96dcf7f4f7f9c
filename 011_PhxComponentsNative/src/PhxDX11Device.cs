using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Infrastructure.Win32Helper;
using Phx.Components.Native.DirectX.Direct3D;
using Phx.Components.Native.DirectX.Direct3D11;
using Phx.Components.Native.DirectX.DXGI;
using Phx.Components.Native.DirectX.Graphics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Phx.Components.Native
{
    /// <summary>
    /// Interface for DX11 support in Phoenix Rendering Infrastructure.
    /// </summary>
    public class PhxDX11Device : IDisposable
    {
        /// <summary>
        /// Static, so all device instances share one handle to the shader library.
        /// </summary>
        private static IntPtr hShaderResourceLib = IntPtr.Zero;
        private Phx.Components.Native.DirectX.Direct3D11.D3DDevice dev;
        internal Phx.Components.Native.DirectX.Direct3D11.DeviceContext immediateContext;
        internal DepthStencilState depthStencilStateWriteable;
        internal DepthStencilState depthStencilStateReadOnly;
        internal RasterizerState rs;
        private bool disposed;

        private PhxDX9Direct3DDevice9Ex dx9Device;

        // state cache for quicker setting of specific states
        private PhxDX11ShaderSet activeShaderSet;
        /// <summary>
        /// These caches compare by reference. State set directly on immediateContext bypasses them,
        /// so they can then report a stale value.
        /// </summary>
        private IPhxDX11ConstantBuffer lastConstantBufferSet;
        private bool? rasterizerStateSetToWireframe;
        private PhxDX11SamplerState lastSamplerStateSet;    // currently PS only,
        private bool? lastDepthStencilWasWriteable;         // no individual query for dx11 so remember last set

        private static int dxVersion = 0;                                       // DX version, 0 => not detemined yet

        /// <summary>
        /// Computed once and cached in a static. Two threads may both compute it, but they store
        /// the same value.
        /// </summary>
        public static int GetDirectXVersion()
        {
            if (dxVersion != 0)
                return dxVersion;
            if ((int)Phx.Components.Native.DirectX.Direct3D11.D3DDevice.GetHighestHardwareSupportedVersion() >= (int)Phx.Components.Native.DirectX.Direct3D.FeatureLevel.Level11)
                dxVersion = (int)Phx.Components.Native.DirectX.Direct3D.FeatureLevel.Level11;
            else
                dxVersion = 0x9100;                                             // feature level 9.1
            return dxVersion;
        }

        /// <summary>
        /// Create a DX Device with "standard settings"
        /// </summary>
        /// 
        public PhxDX11Device()
        {
            CreateDeviceOptions opt = (CreateDeviceOptions)0;
            // Only feature level 11 is requested, so creation fails on hardware without it.
            // GetDirectXVersion lets callers check this first.
            FeatureLevel[] levels = new FeatureLevel[]
            {
                FeatureLevel.Level11
            };

            this.dev = Phx.Components.Native.DirectX.Direct3D11.D3DDevice.CreateDevice(null, DriverType.Hardware, null, opt, levels);
            this.immediateContext = this.dev.ImmediateContext;
            // Debug names only label objects in graphics debugging tools.
            PhxDX11UtlSetDebugName.Set(this.immediateContext, "ImContext Main");
            PhxDX11UtlSetDebugName.Set(this.immediateContext.OM.DepthStencilState, "DS State Main");
            PhxDX11UtlSetDebugName.Set(this.immediateContext.OM.DepthStencilView, "DSV Main");
        }

        public static PhxDX11Device CreateDevice()
        {
            PhxDX11Device device = new PhxDX11Device();
            return device;
        }

        /// <summary>
        /// Create a DX Buffer for Stream Output usage. Note that 2 buffers are created internally.
        /// </summary>
        /// <param name="sizeInBytes">Byte size of buffer (must be multiple of 4)</param>
        /// <param name="debugName">Debug Name</param>
        /// <returns>The stream out buffer or null</returns>
        public PhxDX11StreamOutBuffer CreateStreamOutBuffer(uint sizeInBytes, String debugName)
        {
            BufferDescription desc = new BufferDescription();

            desc.Usage = Usage.Default;
            desc.ByteWidth = sizeInBytes;
            desc.BindingOptions = BindingOptions.StreamOutput;
            desc.CpuAccessOptions = 0;
            desc.StructureByteStride = 0;
            desc.MiscellaneousResourceOptions = 0;

            var soBuffer = dev.CreateBuffer(desc);
            PhxDX11UtlSetDebugName.Set(soBuffer, debugName);

            // The second buffer is a staging copy of the same size for CPU readback. Staging usage
            // requires bind flags to be cleared.
            desc.BindingOptions = 0;
            desc.CpuAccessOptions = CpuAccessOptions.Read;
            desc.Usage = Usage.Staging;

            var secondBuffer = dev.CreateBuffer(desc);

            return new PhxDX11StreamOutBuffer(this, soBuffer, secondBuffer);
        }

        /// <summary>
        /// Create a DX11 render target texture and depth/stencil
        /// </summary>
        /// <param name="width">width</param>
        /// <param name="height">height</param>
        /// <param name="numSamples"># of samples for MSAA (use 1-8)</param>
        /// <returns>the render target pointed to be IPhxDirect3DTarget or null</returns>
        public PhxDX11RenderTarget CreateRenderTargetRGBA(uint width, uint height, uint numSamples)
        {
            Texture2DDescription texDescription = new Texture2DDescription();

            // A single sample must use quality 0. Two or more samples use the standard multisample
            // pattern.
            SampleDescription sampleDesc = new SampleDescription(numSamples, (uint)(numSamples == 1 ? 0 : StandardMultisampleQualityLevels.StandardMultisamplePattern));
            SampleDescription sampleDesc1 = new SampleDescription(1, 0);

            texDescription.SampleDescription = sampleDesc;
            texDescription.Width = width;
            texDescription.Height = height;
            texDescription.MipLevels = 1;
            texDescription.ArraySize = 1;
            texDescription.Format = Format.B8G8R8A8_UNorm;
            texDescription.Usage = Usage.Default;
            texDescription.BindingOptions = BindingOptions.RenderTarget | BindingOptions.ShaderResource;
            texDescription.CpuAccessOptions = 0;
            // The Shared option lets the texture be opened by another device.
            texDescription.MiscellaneousResourceOptions = MiscellaneousResourceOptions.Shared;

            Texture2D texture = this.dev.CreateTexture2D(texDescription);

            // A second colour target with the same description. SetRenderTarget1 binds it with the
            // same depth view.
            Texture2D velocityTexture = this.dev.CreateTexture2D(texDescription);
            RenderTargetView renderTarget = this.dev.CreateRenderTargetView(texture);
            RenderTargetView renderTarget1 = this.dev.CreateRenderTargetView(velocityTexture);

            Texture2D renderResolved = null;
            // Multisampled targets also get a single-sample texture of the same size and format,
            // for use as a resolve destination.
            if (numSamples > 1)
            {
                texDescription.SampleDescription = sampleDesc1;
                renderResolved = this.dev.CreateTexture2D(texDescription);
            }

            Texture2DDescription zBufferDesc = new Texture2DDescription();
            // The depth buffer uses the colour targets' sample description, because views bound
            // together must match in sample count.
            zBufferDesc.SampleDescription = sampleDesc;
            zBufferDesc.Width = width;
            zBufferDesc.Height = height;
            zBufferDesc.MipLevels = 1;
            zBufferDesc.ArraySize = 1;
            zBufferDesc.Format = Format.D24_UNorm_S8_UInt;
            zBufferDesc.Usage = Usage.Default;
            zBufferDesc.BindingOptions = BindingOptions.DepthStencil;
            zBufferDesc.CpuAccessOptions = 0;
            zBufferDesc.MiscellaneousResourceOptions = 0;

            Texture2D zBuffer = this.dev.CreateTexture2D(zBufferDesc);
            var depthStencilView = this.dev.CreateDepthStencilView(zBuffer);

            return new PhxDX11RenderTarget(this, width, height, texture, velocityTexture, renderTarget, renderTarget1, renderResolved, zBuffer, depthStencilView);
        }

        /// <summary>
        /// Create a DX11 render target texture and depth/stencil for UINTs
        /// </summary>
        /// <param name="width">width</param>
        /// <param name="height">height</param>
        /// <returns>the hardware render target</returns>
        public PhxDX11RenderTarget CreateRenderTargetUINT(uint width, uint height)
        {
            Texture2DDescription texDescription = new Texture2DDescription();

            SampleDescription sampleDesc = new SampleDescription(1, 0);

            texDescription.SampleDescription = sampleDesc;
            texDescription.Width = width;
            texDescription.Height = height;
            texDescription.MipLevels = 1;
            texDescription.ArraySize = 1;
            texDescription.Format = Format.R32_UInt;
            texDescription.Usage = Usage.Default;
            // Bound only as a render target, with no shader resource view, so this texture cannot
            // be sampled.
            texDescription.BindingOptions = BindingOptions.RenderTarget;
            texDescription.CpuAccessOptions = 0;
            texDescription.MiscellaneousResourceOptions = 0;

            Texture2D texture = this.dev.CreateTexture2D(texDescription);
            RenderTargetView renderTarget = this.dev.CreateRenderTargetView(texture);

            Texture2DDescription zBufferDesc = new Texture2DDescription();
            zBufferDesc.SampleDescription = sampleDesc;
            zBufferDesc.Width = width;
            zBufferDesc.Height = height;
            zBufferDesc.MipLevels = 1;
            zBufferDesc.ArraySize = 1;
            zBufferDesc.Format = Format.D24_UNorm_S8_UInt;
            zBufferDesc.Usage = Usage.Default;
            zBufferDesc.BindingOptions = BindingOptions.DepthStencil;
            zBufferDesc.CpuAccessOptions = 0;
            zBufferDesc.MiscellaneousResourceOptions = 0;

            Texture2D zBuffer = this.dev.CreateTexture2D(zBufferDesc);
            var depthStencilView = this.dev.CreateDepthStencilView(zBuffer);

            // Second target, second view and resolve texture are null. Only the first colour view
            // and depth are usable.
            return new PhxDX11RenderTarget(this, width, height, texture, null, renderTarget, null, null, zBuffer, depthStencilView);
        }

        ~PhxDX11Device()
        {
            Dispose();
        }

        /// <summary>
        /// The disposed flag makes repeated calls, including the one from the finalizer, no-ops.
        /// </summary>
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;

            if (dev != null && dev.NativeInterface != IntPtr.Zero)
            {
                // Clears all bindings and flushes before releasing, so no resource stays bound to
                // the context.
                immediateContext.ClearState();
                immediateContext.Flush();
                if (dx9Device != null)
                {
                    dx9Device.Dispose();
                    dx9Device = null;
                }

                this.immediateContext.Dispose();
            }
        }

        /// <summary>
        /// Create a DX11 pixel shader from a shader resource
        /// </summary>
        /// <param name="id">resource id</param>
        /// <param name="debugName">debug name</param>
        /// <returns>the pixel shader or null</returns>
        public PhxDX11PixelShader CreatePixelShader(int id, string debugName)
        {
            IntPtr shaderBytecode;
            uint shaderBytecodeLength;

            if (LoadResource(id, out shaderBytecode, out shaderBytecodeLength) == false)
                return null;

            var shader = this.dev.CreatePixelShader(shaderBytecode, shaderBytecodeLength);
            PhxDX11UtlSetDebugName.Set(shader, debugName);
            return new PhxDX11PixelShader(shader);
        }

        /// <summary>
        /// Create a DX11 hull shader (tesselation) from a shader resource
        /// </summary>
        /// <param name="id">resource id</param>
        /// <param name="debugName">debug name</param>
        /// <returns>the hull shader or null</returns>
        public PhxDX11HullShader CreateHullShader(int id, string debugName)
        {
            IntPtr shaderBytecode;
            uint shaderBytecodeLength;

            if (LoadResource(id, out shaderBytecode, out shaderBytecodeLength) == false)
                return null;

            var shader = this.dev.CreateHullShader(shaderBytecode, shaderBytecodeLength);
            PhxDX11UtlSetDebugName.Set(shader, debugName);
            return new PhxDX11HullShader(shader);
        }

        /// <summary>
        /// Create a DX11 domain shader (tesselation) from a shader resource
        /// </summary>
        /// <param name="id">resource id</param>
        /// <param name="debugName">debug name</param>
        /// <returns>the domain shader or null</returns>
        public PhxDX11DomainShader CreateDomainShader(int id, string debugName)
        {
            IntPtr shaderBytecode;
            uint shaderBytecodeLength;

            if (LoadResource(id, out shaderBytecode, out shaderBytecodeLength) == false)
                return null;

            var shader = this.dev.CreateDomainShader(shaderBytecode, shaderBytecodeLength);
            PhxDX11UtlSetDebugName.Set(shader, debugName);
            return new PhxDX11DomainShader(shader);
        }

        /// <summary>
        /// Create a DX11 geometry shader
        /// </summary>
        /// <param name="id">resource id</param>
        /// <param name="debugName">debug name</param>
        /// <returns>the geometry shader or null</returns>
        public PhxDX11GeometryShader CreateGeometryShader(int id, string debugName)
        {
            IntPtr shaderBytecode;
            uint shaderBytecodeLength;

            if (LoadResource(id, out shaderBytecode, out shaderBytecodeLength) == false)
                return null;

            var shader = this.dev.CreateGeometryShader(shaderBytecode, shaderBytecodeLength);
            PhxDX11UtlSetDebugName.Set(shader, debugName);
            return new PhxDX11GeometryShader(shader);
        }

        /// <summary>
        /// Create a DX11 geometry shader that can write to a stream out stage
        /// </summary>
        /// <param name="id">resource id</param>
        /// <param name="debugName">debug name</param>
        /// <param name="phxStreamOutElements">stream out layout</param>
        /// <param name="bufferStrides">buffer data strides</param>
        /// <param name="rasterizedStream">rasterized stream index</param>
        /// <returns>the geometry shader or null</returns>
        public PhxDX11GeometryShader CreateGeometryShaderWithSreamOutput(int id, string debugName,
                                                                         IEnumerable<PhxDX11StreamOutputElementDescription> phxStreamOutElements,
                                                                         uint[] bufferStrides,
                                                                         uint rasterizedStream)
        {
            IntPtr shaderBytecode;
            uint shaderBytecodeLength;

            if (LoadResource(id, out shaderBytecode, out shaderBytecodeLength) == false)
                return null;

            List<StreamOutputDeclarationEntry> streamOutputElements = new List<StreamOutputDeclarationEntry>();

            // Elements are converted in enumeration order, which defines the stream-out
            // declaration order.
            foreach (PhxDX11StreamOutputElementDescription elem in phxStreamOutElements)
            {
                streamOutputElements.Add(elem.ToDirectX());
            }

            var shader = this.dev.CreateGeometryShaderWithStreamOutput(shaderBytecode, shaderBytecodeLength, streamOutputElements, bufferStrides, rasterizedStream);
            PhxDX11UtlSetDebugName.Set(shader, debugName);
            return new PhxDX11GeometryShader(shader);
        }

        /// <summary>
        /// Create a DX11 vertex shader from a shader resource
        /// </summary>
        /// <param name="id">resource id</param>
        /// <param name="debugName">debug name</param>
        /// <returns>the vertex shader or null</returns>
        public PhxDX11VertexShader CreateVertexShader(int id, string debugName)
        {
            IntPtr shaderBytecode;
            uint shaderBytecodeLength;

            if (LoadResource(id, out shaderBytecode, out shaderBytecodeLength) == false)
                return null;

            var shader = this.dev.CreateVertexShader(shaderBytecode, shaderBytecodeLength);
            PhxDX11UtlSetDebugName.Set(shader, debugName);
            return new PhxDX11VertexShader(shader);
        }

        /// <summary>
        /// Create a DX11 vertex shader from a shader resource
        /// </summary>
        /// <param name="id">resource id</param>
        /// <param name="vsDebugName">debug name for vertex shader</param>
        /// <param name="ilDebugName">debug name for input layout</param>
        /// <param name="vs">the vertex shader (out)</param>
        /// <param name="il">the input layout (out)</param>
        public bool CreateVertexShader(int id, IEnumerable<PhxDX11InputElementDescription> phxInputElementDescriptions, string vsDebugName, string ilDebugName, ref PhxDX11VertexShader vs, ref PhxDX11InputLayout il)
        {
            // Both outputs stay null when the resource cannot be loaded.
            vs = null;
            il = null;

            IntPtr shaderBytecode;
            uint shaderBytecodeLength;

            if (LoadResource(id, out shaderBytecode, out shaderBytecodeLength) == false)
                return false;

            var shader = this.dev.CreateVertexShader(shaderBytecode, shaderBytecodeLength);

            List<InputElementDescription> inputElements = new List<InputElementDescription>();

            foreach (PhxDX11InputElementDescription elem in phxInputElementDescriptions)
            {
                inputElements.Add(elem.ToDirectX());
            }

            // The input layout is validated against the same bytecode's vertex input signature.
            // The element order is kept from the enumeration.
            var layout = this.dev.CreateInputLayout(inputElements, shaderBytecode, shaderBytecodeLength);

            vs = new PhxDX11VertexShader(shader);
            il = new PhxDX11InputLayout(layout);

            PhxDX11UtlSetDebugName.Set(shader, vsDebugName);
            PhxDX11UtlSetDebugName.Set(layout, ilDebugName);
            return true;
        }

        /// <summary>
        /// Create a DX11 compute shader from a shader resource
        /// </summary>
        /// <param name="id">resource id</param>
        /// <param name="debugName">debug name</param>
        /// <returns>the compute shader or null</returns>
        public PhxDX11ComputeShader CreateComputeShader(int id, string debugName)
        {
            // Loading is left to PhxDX11ComputeShader, which receives this device and the resource
            // ID.
            return new PhxDX11ComputeShader(this, id, debugName);
        }

        /// <summary>
        /// Create a DX11 compute shader from a shader byte code
        /// </summary>
        /// <param name="shaderBytecode">shader byte code</param>
        /// <param name="shaderBytecodeLength">shader byte length</param>
        /// <returns>the shader byte code or null</returns>
        public ComputeShader CreateComputeShader(IntPtr shaderBytecode, uint shaderBytecodeLength)
        {
            return this.dev.CreateComputeShader(shaderBytecode, shaderBytecodeLength);
        }

        /// <summary>
        /// Create a DX11 constant buffer from an app structure holding the data
        /// </summary>
        /// <typeparam name="CBType">app data structure (must be a struct)</typeparam>
        /// <returns>PhxDirectXConstantBuffer or null</returns>
        public PhxDX11ConstantBuffer<CBType> CreateConstantBuffer<CBType>() where CBType : struct
        {
            BufferDescription desc = new BufferDescription();
            desc.Usage = Usage.Default;
            // Direct3D requires constant buffer sizes to be a multiple of 16 bytes. The struct
            // size is therefore rounded up, so three floats (12 bytes) give 16 bytes.
            desc.ByteWidth = ((uint)PhxUtlSizeOfValueType.SizeOfStruct(typeof(CBType)) + 15u) & ~15u;
            desc.BindingOptions = BindingOptions.ConstantBuffer;
            desc.CpuAccessOptions = 0;
            desc.StructureByteStride = 0;

            D3DBuffer buffer = this.dev.CreateBuffer(desc);

            // The debug name is the struct's type name, so every buffer of the same type shares a
            // name.
            PhxDX11UtlSetDebugName.Set(buffer, typeof(CBType).ToString());
            return new PhxDX11ConstantBuffer<CBType>(this, buffer);
        }

        /// <summary>
        /// Create an DX11 structured buffer
        /// </summary>
        /// <typeparam name="BType">the struct type to use as elements in structured buffer</typeparam>
        /// <param name="initData">initial data or null</param>
        /// <returns>PhxDirectXStructuredBuffer or null</returns>
        public PhxDX11StructuredBuffer<BType> CreateStructuredBuffer<BType>(BType[] initData) where BType : struct
        {
            uint strideInBytes = PhxUtlSizeOfValueType.SizeOfStruct(typeof(BType));
            // initData is read for its length, so it must not be null. An empty array gives a
            // ByteWidth of 0.
            uint numElements = (uint)initData.Length;

            BufferDescription desc = new BufferDescription();
            desc.Usage = Usage.Default;
            // Unchecked uint product. For example, 100 elements with a 16-byte stride give 1600
            // bytes. Very large counts wrap around silently.
            desc.ByteWidth = numElements * strideInBytes;
            desc.BindingOptions = BindingOptions.UnorderedAccess | BindingOptions.ShaderResource;
            desc.MiscellaneousResourceOptions = MiscellaneousResourceOptions.BufferStructured;
            desc.CpuAccessOptions = 0;
            desc.StructureByteStride = strideInBytes;

            SubresourceData initialData = new SubresourceData();

            // The array is pinned only for the duration of CreateBuffer. Direct3D copies initial
            // data at creation, so it can be freed right after.
            var handle = GCHandle.Alloc(initData, GCHandleType.Pinned);
            IntPtr pinnedData = handle.AddrOfPinnedObject();

            initialData.SystemMemory = pinnedData;

            D3DBuffer buffer = this.dev.CreateBuffer(desc, initialData);

            var sbuffer = new PhxDX11StructuredBuffer<BType>(this, strideInBytes, buffer);
            handle.Free();
            return sbuffer;
        }

        /// <summary>
        /// Create an DX11 structured buffer that can be read back by the app
        /// </summary>
        /// <typeparam name="BType">the struct type to use as elements in structured buffer</typeparam>
        /// <param name="numElements">number of elements in buffer</param>
        /// <returns>PhxDirectXStructuredBuffer or null</returns>
        public PhxDX11StructuredBufferForReadback<BType> CreateStructuredBufferForReadBack<BType>(uint numElements) where BType : struct
        {
            uint strideInBytes = PhxUtlSizeOfValueType.SizeOfStruct(typeof(BType));

            BufferDescription desc = new BufferDescription();
            desc.Usage = Usage.Default;
            // Same product as in CreateStructuredBuffer. For example, 1000 elements of 12 bytes
            // give 12000 bytes.
            desc.ByteWidth = numElements * strideInBytes;
            desc.BindingOptions = BindingOptions.UnorderedAccess | BindingOptions.ShaderResource;
            desc.MiscellaneousResourceOptions = MiscellaneousResourceOptions.BufferStructured;
            desc.CpuAccessOptions = 0;
            desc.StructureByteStride = strideInBytes;

            D3DBuffer buffer = this.dev.CreateBuffer(desc);

            // The second buffer is a CPU-readable staging copy of the same size. Staging resources
            // cannot carry bind flags or the structured-buffer option, so both are cleared.
            desc.CpuAccessOptions = CpuAccessOptions.Read;
            desc.Usage = Usage.Staging;
            desc.BindingOptions = 0;
            desc.MiscellaneousResourceOptions = 0;

            D3DBuffer secondBuffer = this.dev.CreateBuffer(desc);

            return new PhxDX11StructuredBufferForReadback<BType>(this, strideInBytes, buffer, secondBuffer);
        }

        /// <summary>
        /// Create a DX11 texture
        /// </summary>
        /// <param name="sx">texture width</param>
        /// <param name="sy">texture height</param>
        /// <returns>the texture</returns>
        public PhxDX11Texture CreateTexture(uint sx, uint sy)
        {
            Texture2DDescription desc = new Texture2DDescription();

            SampleDescription smpDesc = new SampleDescription();
            smpDesc.Count = 1;
            smpDesc.Quality = 0;

            desc.ArraySize = 1;
            desc.BindingOptions = BindingOptions.ShaderResource;
            // Dynamic usage with CPU write access lets the texel data be replaced through Map
            // after creation.
            desc.CpuAccessOptions = CpuAccessOptions.Write;
            desc.Format = Format.R8G8B8A8_UNorm;
            desc.Height = sy;
            desc.MipLevels = 1;
            desc.MiscellaneousResourceOptions = 0;
            desc.SampleDescription = smpDesc;
            desc.Usage = Usage.Dynamic;
            desc.Width = sx;


            var texture = this.dev.CreateTexture2D(desc, null);

            ShaderResourceViewDescription viewDesc = new ShaderResourceViewDescription();
            viewDesc.Format = desc.Format;
            viewDesc.ViewDimension = ShaderResourceViewDimension.Texture2D;
            viewDesc.Texture2D = new Texture2DShaderResourceView()
            {
                MostDetailedMip = 0,
                MipLevels = desc.MipLevels
            };

            var textureView = this.dev.CreateShaderResourceView(texture, viewDesc);

            return new PhxDX11Texture(texture, textureView);
        }


        /// <summary>
        /// Create a DX11 texture
        /// </summary>
        /// <param name="sx">texture width</param>
        /// <param name="sy">texture height</param>
        /// <param name="initData">initial texel data</param>
        /// <returns>the texture</returns>
        public unsafe PhxDX11Texture CreateTexture(uint sx, uint sy, uint[] initData)
        {
            Texture2DDescription desc = new Texture2DDescription();

            SampleDescription smpDesc = new SampleDescription();
            smpDesc.Count = 1;
            smpDesc.Quality = 0;

            desc.ArraySize = 1;
            desc.BindingOptions = BindingOptions.ShaderResource;
            desc.CpuAccessOptions = CpuAccessOptions.Write;
            desc.Format = Format.R8G8B8A8_UNorm;
            desc.Height = sy;
            desc.MipLevels = 1;
            desc.MiscellaneousResourceOptions = 0;
            desc.SampleDescription = smpDesc;
            desc.Usage = Usage.Dynamic;
            desc.Width = sx;


            Texture2D texture;
            // Pins initData while the texture is created. It must hold at least sx*sy values, one
            // 32-bit texel each.
            fixed (uint* pData = initData)
            {
                SubresourceData[] data = new SubresourceData[]
                {
                    new SubresourceData()
                    {
                        SystemMemory = new IntPtr(pData),
                        SystemMemoryPitch = sx * sizeof(uint),
                        SystemMemorySlicePitch = 0
                    }

                };

                texture = this.dev.CreateTexture2D(desc, data);
            }

            ShaderResourceViewDescription viewDesc = new ShaderResourceViewDescription();
            viewDesc.Format = desc.Format;
            viewDesc.ViewDimension = ShaderResourceViewDimension.Texture2D;
            viewDesc.Texture2D = new Texture2DShaderResourceView()
            {
                MostDetailedMip = 0,
                MipLevels = desc.MipLevels
            };

            var textureView = this.dev.CreateShaderResourceView(texture, viewDesc);

            return new PhxDX11Texture(texture, textureView);
        }

        /// <summary>
        /// Create a simple linear filtered sampler state
        /// </summary>
        /// <returns>sampler state or null</returns>
        public PhxDX11SamplerState CreateSamplerState()
        {
            SamplerDescription desc = new SamplerDescription();
            desc.Filter = Filter.MinMagMipLinear;
            desc.AddressU = TextureAddressMode.Wrap;
            desc.AddressV = TextureAddressMode.Wrap;
            desc.AddressW = TextureAddressMode.Wrap;
            desc.ComparisonFunction = ComparisonFunction.Never;
            desc.MinimumLevelOfDetail = 0;
            // An unbounded maximum level of detail means no mip level is clamped away.
            desc.MaximumLevelOfDetail = float.MaxValue;

            var sampState = dev.CreateSamplerState(desc);

            PhxDX11UtlSetDebugName.Set(sampState, "Sampler State");

            return new PhxDX11SamplerState(sampState);
        }

        /// <summary>
        /// Create a rendering statistics object measuring size and runtime of blocks of rendering code
        /// </summary>
        /// <returns>the statistics object</returns>
        public PhxDX11RenderingStatistics CreateStatistics()
        {
            return new PhxDX11RenderingStatistics(this);
        }

        /// <summary>
        /// Set current render target to be dimensioned correctly (width/height)
        /// </summary>
        /// <param name="width">width in pixels</param>
        /// <param name="height">height in pixels</param>
        public void SetViewport(uint width, uint height)
        {
            // The viewport covers the whole target from the origin, with the full 0 to 1 depth
            // range.
            Viewport viewport = new Viewport();
            viewport.Width = width;
            viewport.Height = height;
            viewport.MinDepth = 0;
            viewport.MaxDepth = 1.0f;
            viewport.TopLeftX = 0;
            viewport.TopLeftY = 0;
            this.immediateContext.RS.SetViewport(viewport);
        }

        /// <summary>
        /// Set the rasterizer state (solid or wireframe)
        /// </summary>
        /// <param name="wireframe">true for wireframe rendering</param>
        public void SetRasterizerState(bool wireframe)
        {
            // Skips the work when the requested fill mode is already active. On the first call
            // HasValue is false, so a state is always created.
            if (rasterizerStateSetToWireframe.HasValue && rasterizerStateSetToWireframe == wireframe)
                return;

            rasterizerStateSetToWireframe = wireframe;

            // Every switch between solid and wireframe releases the old state object and builds a
            // new one.
            if (this.rs != null)
            {
                this.rs.Dispose();
            }

            RasterizerDescription desc = new RasterizerDescription();
            desc.AntiAliasedLineEnable = false;
            // No culling and no depth clipping, so both faces and geometry outside the depth range
            // are rasterized.
            desc.CullMode = CullMode.None;
            desc.DepthBias = 0;
            desc.DepthBiasClamp = 0;
            desc.DepthClipEnable = false;
            if (wireframe == true)
                desc.FillMode = FillMode.Wireframe;
            else
                desc.FillMode = FillMode.Solid;
            desc.FrontCounterclockwise = false;

            desc.MultisampleEnable = false;
            desc.ScissorEnable = false;
            desc.SlopeScaledDepthBias = 0;

            this.rs = this.dev.CreateRasterizerState(desc);

            PhxDX11UtlSetDebugName.Set(this.rs, "Rasterizer State");

            this.immediateContext.RS.State = this.rs;
            // Clears any scissor rectangles. Scissor testing is disabled in this state anyway.
            this.immediateContext.RS.ScissorRects = null;
        }

        /// <summary>
        /// Clear rasterizer state not referenced anymore & free resources
        /// </summary>
        public void ClearRasterizerState()
        {
            if (this.rs == null)
                return;
            // Unbinds before disposing so the context does not keep a released state.
            this.immediateContext.RS.State = null;
            this.rs.Dispose();
            this.rs = null;
            this.rasterizerStateSetToWireframe = null;
        }

        /// <summary>
        /// Sets the rendering session depth stencil state
        /// </summary>
        /// <param name="writeableZBuffer">true for standard depth test function in writeable state</param>
        public void SetDepthStencilState(bool writeableZBuffer)
        {
            // Each mode's state object is created lazily on first use and reused afterwards. The
            // cached flag skips rebinding when the mode is unchanged.
            if (lastDepthStencilWasWriteable != null && lastDepthStencilWasWriteable.Value == writeableZBuffer)
                return;

            lastDepthStencilWasWriteable = writeableZBuffer;

            DepthStencilState state = writeableZBuffer ? this.depthStencilStateWriteable : this.depthStencilStateReadOnly;

            if (state == null)
            {
                DepthStencilDescription desc = new DepthStencilDescription();
                DepthStencilOperationDescription backFaceOpDesc = new DepthStencilOperationDescription();
                DepthStencilOperationDescription frontFaceOpDesc = new DepthStencilOperationDescription();
                
                backFaceOpDesc.StencilFunction = ComparisonFunction.Less;
                backFaceOpDesc.StencilPassOperation = StencilOperation.Keep;
                backFaceOpDesc.StencilFailOperation = StencilOperation.Decrement;
                backFaceOpDesc.StencilDepthFailOperation = StencilOperation.Keep;

                desc.BackFace = backFaceOpDesc;
                desc.DepthEnable = true;
                // With GreaterEqual, a fragment passes when its depth is at least the stored
                // value. A depth buffer cleared to 0 lets the first fragment pass. One cleared to
                // 1 rejects everything below depth 1.
                desc.DepthFunction = ComparisonFunction.GreaterEqual;
                if (writeableZBuffer)                                           // reuse zbuffer that has been rendered earlier in writeable mode
                    desc.DepthWriteMask = DepthWriteMask.All;
                else desc.DepthWriteMask = DepthWriteMask.Zero;
                frontFaceOpDesc.StencilFunction = ComparisonFunction.GreaterEqual;
                frontFaceOpDesc.StencilPassOperation = StencilOperation.Keep;
                frontFaceOpDesc.StencilFailOperation = StencilOperation.Decrement;
                frontFaceOpDesc.StencilDepthFailOperation = StencilOperation.Keep;
                desc.FrontFace = frontFaceOpDesc;
                // Stencil testing is off, so the face operations and masks above have no effect
                // until this is enabled.
                desc.StencilEnable = false;
                desc.StencilReadMask = StencilReadMask.All;
                desc.StencilWriteMask = StencilWriteMask.All;

                if (writeableZBuffer)
                {
                    this.depthStencilStateWriteable = this.dev.CreateDepthStencilState(desc);
                    PhxDX11UtlSetDebugName.Set(this.depthStencilStateWriteable, "Ds State Writeable");
                    state = this.depthStencilStateWriteable;
                }
                else
                {
                    this.depthStencilStateReadOnly = this.dev.CreateDepthStencilState(desc);
                    PhxDX11UtlSetDebugName.Set(this.depthStencilStateReadOnly, "Ds State Readonly");
                    state = this.depthStencilStateReadOnly;
                }
            }
            // Stencil reference 0. It only matters if stencil testing is turned on.
            this.immediateContext.OM.SetDepthStencilStateAndReferenceValue(state, 0);
        }

        /// <summary>
        /// Clear depth stencil state referenced by this class & free resources
        /// </summary>
        public void ClearDepthStencilState()
        {
            // Unbinds first so the context holds no state object that is about to be released.
            this.immediateContext.OM.SetDepthStencilStateAndReferenceValue(null, 0);
            lastDepthStencilWasWriteable = null;
            if (depthStencilStateReadOnly != null)
            {
                depthStencilStateReadOnly.Dispose();
                depthStencilStateReadOnly = null;
            }
            if (depthStencilStateWriteable != null)
            {
                depthStencilStateWriteable.Dispose();
                depthStencilStateWriteable = null;
            }
        }

        /// <summary>
        /// Set the active constant buffer for shader input
        /// </summary>
        /// <param name="cb">the constant buffer (or null)</param>
        public void SetActiveConstantBuffer(IPhxDX11ConstantBuffer cb)
        {
            // The comparison is by reference. Passing the same buffer object again does not rebind
            // it, which is enough because its contents live in the bound GPU buffer.
            if (cb == this.lastConstantBufferSet)
                return;

            this.lastConstantBufferSet = cb;

            D3DBuffer[] buffers;

            if (cb != null)
                buffers = new D3DBuffer[] { cb.DxBuffer };
            else buffers = new D3DBuffer[1];

            // Slot 0 is bound on all six stages, including compute. Shaders on every stage must
            // read their constants from register 0.
            this.immediateContext.VS.SetConstantBuffers(0, buffers);
            this.immediateContext.HS.SetConstantBuffers(0, buffers);
            this.immediateContext.DS.SetConstantBuffers(0, buffers);
            this.immediateContext.GS.SetConstantBuffers(0, buffers);
            this.immediateContext.PS.SetConstantBuffers(0, buffers);
            this.immediateContext.CS.SetConstantBuffers(0, buffers);
        }

        /// <summary>
        /// Set the active shader set for subsequent rendering
        /// </summary>
        /// <param name="shaders">the shaderset</param>
        public void SetActiveShaderSet(PhxDX11ShaderSet shaders)
        {
            // The comparison is by reference. Changing the stages of the active set object and
            // passing it again does not rebind anything.
            if (this.activeShaderSet == shaders)
                return;

            this.activeShaderSet = shaders;

            if (shaders != null)
            {
                // Absent stages are bound as null, so a previous set's hull, domain or geometry
                // shader is not left active.
                this.immediateContext.IA.InputLayout = shaders.il != null ? shaders.il.il : null;
                this.immediateContext.VS.SetShader(shaders.vs != null ? shaders.vs.shader : null);
                this.immediateContext.HS.SetShader(shaders.hs != null ? shaders.hs.shader : null);
                this.immediateContext.DS.SetShader(shaders.ds != null ? shaders.ds.shader : null);
                this.immediateContext.GS.SetShader(shaders.gs != null ? shaders.gs.shader : null);
                this.immediateContext.PS.SetShader(shaders.ps != null ? shaders.ps.shader : null);
            }
            else
            {
                this.immediateContext.IA.InputLayout = null;
                this.immediateContext.VS.SetShader(null);
                this.immediateContext.HS.SetShader(null);
                this.immediateContext.DS.SetShader(null);
                this.immediateContext.GS.SetShader(null);
                this.immediateContext.PS.SetShader(null);
            }
        }

        /// <summary>
        /// Set the active compute shader (for CS only)
        /// </summary>
        /// <param name="cs">the CS (or null)</param>
        public void SetComputeShader(PhxDX11ComputeShader cs)
        {
            // There is no cache for the compute shader, so every call rebinds it.
            if (cs != null)
            {
                this.immediateContext.CS.SetShader(cs.shader);
            }
            else
            {
                this.immediateContext.CS.SetShader(null);
            }
        }

        /// <summary>
        /// Dispatch thread groups to execute compute shader
        /// </summary>
        /// <param name="x">#groups in x direction</param>
        /// <param name="y">#groups in y direction</param>
        /// <param name="z">#groups in z direction</param>
        public void DispatchComputeShader(uint x, uint y, uint z)
        {
            this.immediateContext.Dispatch(x, y, z);
        }

        /// <summary>
        /// Set the render target (activate)
        /// </summary>
        /// <param name="target">the target to activate</param>
        public void SetRenderTarget(PhxDX11RenderTarget target)
        {
            // A null target is ignored and leaves the current binding in place.
            if (target != null)
            {
                this.immediateContext.OM.SetRenderTarget(target.view, target.depthView);
            }
        }

        public void SetRenderTarget1(PhxDX11RenderTarget target)
        {
            if (target != null)
            {
                // Binds the second colour view with the same depth view. For a target made by
                // CreateRenderTargetUINT, view1 is null, so only depth is bound.
                this.immediateContext.OM.SetRenderTarget(target.view1, target.depthView);
            }
        }

        /// <summary>
        /// Set the given stream out buffers as SO targets
        /// </summary>
        /// <param name="buffers">array of phx side stream out buffers (gs stage 0..n-1, null clears all buffers)</param>
        public void SetStreamOutBuffers(PhxDX11StreamOutBuffer[] buffers)
        {
            // Each entry must be non-null, since its soBuffer is read. All offsets are 0, so
            // output is written from the start of each buffer.
            if (buffers != null)
            {
                D3DBuffer[] all = new D3DBuffer[buffers.Length];
                uint[] offsets = new uint[buffers.Length];

                for (int i = 0; i < buffers.Length; i++)
                    all[i] = buffers[i].soBuffer;

                this.immediateContext.SO.SetTargets(all, offsets);
            }
            else
            {
                // A null argument clears four slots, the number of stream-out targets Direct3D 11
                // offers.
                D3DBuffer[] all = new D3DBuffer[4];
                uint[] offsets = new uint[4];

                this.immediateContext.SO.SetTargets(all, offsets);
            }
        }

        /// <summary>
        /// Update the active sampler state (will be applied to all shaders, but shaders may index differently)
        /// </summary>
        /// <param name="state">sampler state to apply</param>
        public void SetSamplerState(PhxDX11SamplerState state)
        {
            // Only pixel shader sampler slot 0 is set. The cache compares by reference.
            if (this.lastSamplerStateSet == state)
                return;

            this.lastSamplerStateSet = state;

            if (state != null)
            {
                this.immediateContext.PS.SetSamplers(0, new SamplerState[] {
                    state.samState
                });
            }
            else
            {
                // Null clears pixel shader sampler slots 0 to 3.
                this.immediateContext.PS.SetSamplers(0, new SamplerState[4]);
            }
        }

        /// <summary>
        /// Update the active texture (will be applied to all shaders, but shaders may index differently)
        /// </summary>
        /// <param name="textures">textures to apply</param>
        public void SetTextures(PhxDX11Texture[] textures)
        {
            // Only pixel shader slots are set, starting at 0. Slots beyond the array length keep
            // their previous views.
            if (textures != null)
            {
                ShaderResourceView[] srViews = new ShaderResourceView[textures.Length];
                for (int i = 0; i < textures.Length; i++)
                    srViews[i] = textures[i].srView;

                this.immediateContext.PS.SetShaderResources(0, srViews);
            }
            else
            {
                // Null clears pixel shader resource slots 0 to 3.
                this.immediateContext.PS.SetShaderResources(0, new ShaderResourceView[4]);
            }
        }

        /// <summary>
        /// Update the active texture (will be applied to all shaders, but shaders may index differently)
        /// </summary>
        /// <param name="texture">texture to apply</param>
        public void SetTexture(PhxDX11Texture texture)
        {
            // Only slot 0 is replaced. Any other bound textures stay in place.
            if (texture != null)
            {
                var srView = texture.srView;
                this.immediateContext.PS.SetShaderResource(0, srView);
            }
            else
            {
                this.immediateContext.PS.SetShaderResources(0, new ShaderResourceView[4]);
            }
        }

        /// <summary>
        /// Set compute shader shader resource views for input
        /// </summary>
        /// <param name="srvs">array of up to six shader resource views</param>
        public void SetComputeShaderResourceViews(PhxDX11SRV[] srvs)
        {
            if (srvs != null)
            {
                ShaderResourceView[] views = new ShaderResourceView[srvs.Length];
                for (int i = 0; i < srvs.Length; i++)
                {
                    views[i] = srvs[i].srv;
                }

                this.immediateContext.CS.SetShaderResources(0, views);
            }
            else
            {
                // Null clears compute shader resource slots 0 to 5.
                this.immediateContext.CS.SetShaderResources(0, new ShaderResourceView[6]);
            }
        }

        /// <summary>
        /// Set compute shader unordered access views for output
        /// </summary>
        /// <param name="uavs">array of up to six unordered access views</param>
        public void SetComputeShaderUnorderedAccessViews(PhxDX11UAV[] uavs)
        {
            if (uavs != null)
            {
                UnorderedAccessView[] views = new UnorderedAccessView[uavs.Length];
                uint[] initialCounts = new uint[uavs.Length];

                for (int i = 0; i < uavs.Length; i++)
                {
                    views[i] = uavs[i].uav;
                    // An initial count of 0 resets the hidden counter of append/consume and
                    // counter UAVs. Other UAVs ignore it.
                    initialCounts[i] = 0;
                }

                this.immediateContext.CS.SetUnorderedAccessViews(0, views, initialCounts);
            }
            else
            {
                // Null clears compute shader UAV slots 0 to 5.
                this.immediateContext.CS.SetUnorderedAccessViews(0, new UnorderedAccessView[6], new uint[6]);
            }
        }


        /// <summary>
        /// Render a rendering buffer
        /// </summary>
        /// <param name="buf">the rendering buffer</param>
        public void RenderBuffer(IPhxDX11RenderingBuffer buf)
        {
            // Each vertex/index pair is bound and drawn on its own, with vertex slot 0 and the
            // index buffer replaced every time.
            int numBuffers = buf.GetNumBuffers();

            for (int i = 0; i < numBuffers; i++)
            {
                PhxDX11RenderingBufferPair bufs = buf.GetBuffer(i);

                // Declare to DX which indexBuf is being rendered
                this.immediateContext.IA.IndexBuffer = new IndexBuffer(bufs.ib, Format.R16_UInt, 0);         // use 16-bit indices

                // Declare to DX which vertex DX buffer is being rendered
                this.immediateContext.IA.SetVertexBuffer(0, new VertexBuffer(bufs.vb, buf.SizeOfVertex, 0));

                // Draw Indexed Buffer
                switch (buf.PrimitiveTopology)
                {
                    // All three patch kinds map to the same four-control-point patch list. They
                    // differ only in the hull and domain shaders bound with them.
                    case PhxDX11PrimitiveTopologyKind.FourControlPointPatchList:
                    case PhxDX11PrimitiveTopologyKind.FourControlPointPatchListSpline:
                    case PhxDX11PrimitiveTopologyKind.FourControlPointPatchListLine:
                        this.immediateContext.IA.PrimitiveTopology = PrimitiveTopology.PatchListWith4ControlPoints;
                        break;
                    case PhxDX11PrimitiveTopologyKind.TriangleStrip:
                        this.immediateContext.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                        break;
                    case PhxDX11PrimitiveTopologyKind.TriangleList:
                        this.immediateContext.IA.PrimitiveTopology = PrimitiveTopology.TriangleList;
                        break;
                    case PhxDX11PrimitiveTopologyKind.LineList:
                        this.immediateContext.IA.PrimitiveTopology = PrimitiveTopology.LineList;
                        break;
                    case PhxDX11PrimitiveTopologyKind.PointList:
                        this.immediateContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;
                        break;
                }

                this.immediateContext.DrawIndexed(bufs.IndexCount, 0, 0);
            }
        }


        /// <summary>
        /// Render an indexed triangle list
        /// </summary>
        /// <param name="vb">the vertex buffer</param>
        /// <param name="ib">the index buffer</param>
        public void RenderIndexed(IPhxDX11VertexBuffer vb, IPhxDX11IndexBuffer ib)
        {
            // An index size of 2 selects 16-bit indices. Any other size is treated as 32-bit.
            if (ib.SizeOfIndex == 2)
                this.immediateContext.IA.IndexBuffer = new IndexBuffer(ib.ib, Format.R16_UInt, 0);
            else this.immediateContext.IA.IndexBuffer = new IndexBuffer(ib.ib, Format.R32_UInt, 0);

            this.immediateContext.IA.SetVertexBuffers(0, new VertexBuffer[] { new VertexBuffer(vb.vb, vb.SizeOfVertex, 0) });

            this.immediateContext.IA.PrimitiveTopology = PrimitiveTopology.TriangleList;
            this.immediateContext.DrawIndexed(ib.IndexCount, 0, 0);
        }

        /// <summary>
        /// Blocking wait until all rendering requests have been completed
        /// </summary>
        public unsafe void WaitForRenderingCompletion()
        {
            // Submits queued commands before the event is issued. The event is issued last, so it
            // completes only after all earlier work.
            this.immediateContext.Flush();

            QueryDescription desc = new QueryDescription();
            desc.Query = Query.Event;
            desc.MiscellaneousQueryOptions = 0;

            // A new event query is created for each wait and disposed afterwards, so no query is
            // reused between calls.
            var ev = dev.CreateQuery(desc);
            PhxDX11UtlSetDebugName.Set(ev, "WaitQuery");

            this.immediateContext.End((Asynchronous)ev);

            int val = 0;
            // Polls every 10 ms until GetData writes a nonzero value for the event, so each call
            // waits at least 10 ms. If the event is never reached, the loop never ends. Flags 0
            // let GetData flush again on each poll.
            while (val == 0)
            {
                Thread.Sleep(10);

                this.immediateContext.GetData((Asynchronous)ev, new IntPtr(&val), (uint)sizeof(int), 0);
            }

            ev.Dispose();
        }

        /// <summary>
        /// Get the DX9 device owned by this PHX DX11 Device
        /// </summary>
        /// <returns>the DX9 device</returns>
        internal PhxDX9Direct3DDevice9Ex GetDX9Device()
        {
            // Created lazily on first request, and then kept until Dispose.
            if (dx9Device != null)
                return dx9Device;

            var dx9 = PhxDX9Direct3D9Ex.Create();
            // The desktop window serves as the device window, so no window of this process is
            // needed.
            IntPtr activeWindow = Win32User32.GetDesktopWindow();

            PhxDX9ComInterface.D3DPRESENT_PARAMETERS dx9Params = new PhxDX9ComInterface.D3DPRESENT_PARAMETERS();
            dx9Params.Windowed = 1;
            dx9Params.SwapEffect = 1;
            dx9Params.PresentationInterval = 0x80000000;

            dx9Params.hDeviceWindow = activeWindow;

            // The multithreaded flag allows calls from several threads. FPU_PRESERVE keeps the
            // process's floating-point precision.
            dx9Device = dx9.CreateDeviceEx(0, PhxDX9ComInterface.D3DDEVTYPE.D3DDEVTYPE_HAL,
                                                    activeWindow, PhxDX9ComInterface.D3DCREATE_MULTITHREADED |
                                                                  PhxDX9ComInterface.D3DCREATE_HARDWARE_VERTEXPROCESSING |
                                                                  PhxDX9ComInterface.D3DCREATE_FPU_PRESERVE,
                                                    dx9Params, null);
            return dx9Device;
        }


        /// <summary>
        /// Load a resource (compiled DX11 shader file)
        /// </summary>
        /// <param name="resId">resource id</param>
        /// <param name="baseAddress">returned resource address</param>
        /// <param name="resSize">resource size</param>
        /// <returns>true of successful load</returns>
        internal bool LoadResource(int resId, out IntPtr baseAddress, out uint resSize)
        {
            baseAddress = IntPtr.Zero;
            resSize = 0;

            // The handle is static, so the library is loaded once per process and shared by all
            // devices. If loading fails, each later call tries again.
            if (hShaderResourceLib == IntPtr.Zero)
                hShaderResourceLib = Win32Kernel32.LoadLibraryEx("ShaderResources.dll", IntPtr.Zero, 0);

            if (hShaderResourceLib == IntPtr.Zero)
                return false;

            // Shader bytecode is stored as RCDATA under an integer ID.
            IntPtr hRes = Win32Kernel32.FindResource(hShaderResourceLib, resId, Win32Kernel32.RT_RCDATA);
            IntPtr hResLoad = Win32Kernel32.LoadResource(hShaderResourceLib, hRes);

            if (hRes == IntPtr.Zero)
                return false;

            // The returned pointer points into the loaded module, so it stays valid while the
            // library stays loaded.
            baseAddress = Win32Kernel32.LockResource(hResLoad);
            resSize = Win32Kernel32.SizeofResource(hShaderResourceLib, hRes);

            // A resource of size 0 is reported as a failure.
            return resSize != 0;
        }

        /// <summary>
        /// Pass-through helpers for classes that create resources on this device.
        /// </summary>
        internal D3DBuffer CreateBuffer(BufferDescription description, params SubresourceData[] initialData)
        {
            return this.dev.CreateBuffer(description, initialData);
        }

        internal D3DQuery CreateQuery(QueryDescription description)
        {
            return this.dev.CreateQuery(description);
        }

        internal Texture2D CreateTexture2D(Texture2DDescription description)
        {
            return this.dev.CreateTexture2D(description);
        }

        internal ShaderResourceView CreateShaderResourceView(D3DResource resource)
        {
            return this.dev.CreateShaderResourceView(resource);
        }

        internal UnorderedAccessView CreateUnorderedAccessView(D3DResource resource)
        {
            return this.dev.CreateUnorderedAccessView(resource);
        }
    }
}
