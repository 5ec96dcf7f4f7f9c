/*
 * Owns a DirectX 11 device and every GPU object made from it. CreateDevice builds the device, all
 * shaders and shader sets, three generated textures and a constant buffer. ReleaseDevice unbinds
 * the pipeline and disposes those objects, with the device last. ResizeBuffers or
 * GetDX9RenderTarget then creates a colour target and a UINT KE-index target at the stored window
 * size and hands out the colour target's surface handle. Setters such as SetTextureScale,
 * SetHighlightKEIndex and SetTangentLenghtScaleFactor only change the CPU copy cbValues;
 * RenderScene uploads it through UpdateConstants, together with view data from trafo, and then
 * draws a colour pass, a highlight pass and an optional KE-index pass that GetKEIndex reads back
 * for hit testing.
 */
using Phx.Components.Native;
using Phx.Components.Infrastructure.XNAMath;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Infrastructure.Graphics;
using System.Linq;
using System.Numerics;
using Matrix = System.Numerics.Matrix4x4;


namespace Phx.Components.UI.Views
{
    /// <summary>
    /// Every GPU field stays null until CreateDevice runs, and trafo is also created there, so most
    /// view methods need CreateDevice to have been called first.
    /// </summary>
    public class DXInterface
    {
        public PhxDX11Device dev;
        /// <summary>
        /// Created in CreateDevice and disposed in ReleaseDevice; nothing else in this class reads
        /// it.
        /// </summary>
        public PhxDX11RenderingStatistics sq;

        /// <summary>
        /// Colour target. Its GetSharedDX9Surface handle is what ResizeBuffers and
        /// GetDX9RenderTarget return to the caller.
        /// </summary>
        private PhxDX11RenderTarget rt;
        private PhxDX11RenderTarget rtHighlighting;
        private PhxDX11RenderTarget rtKEIndexes;
        /// <summary>
        /// Holds the view state (viewport size, zoom, translation, Y rotation). UpdateConstants
        /// reads its matrix and tessellation factor each frame.
        /// </summary>
        private PhxDX11Transformation trafo;
        /// <summary>
        /// GPU copy of cbValues. Only UpdateConstants writes to it, so staged changes reach the
        /// shaders on the next RenderScene.
        /// </summary>
        private PhxDX11ConstantBuffer<ConstantBuffer> cb;
        private PhxDX11SamplerState ss;
        /// <summary>
        /// Three textures built in CreateDevice. RenderScene picks one with textureIndex wrapped
        /// into 0..2.
        /// </summary>
        private PhxDX11Texture[] t;
        private int textureIndex;
        /// <summary>
        /// Four-vertex triangle strip, filled and sealed once in CreateDevice.
        /// </summary>
        private PhxDX11RenderingBuffer<FloatVector3d> rectBuffer;

        public int bigRenderSize = 8192;

        /// <summary>
        /// The explicit offsets must match the HLSL cbuffer layout field for field. Each matrix
        /// takes 64 bytes and each Vector4 takes 16. The last field ends at 252 + 4 = 256 bytes, a
        /// multiple of 16 as Direct3D 11 constant buffers require. Reordering or resizing a field
        /// here needs the same change in the shaders.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        struct ConstantBuffer
        {
            [FieldOffset(0)]
            public Matrix mWorldViewProj;
            /// <summary>
            /// UpdateConstants fills this with the same matrix as mWorldViewProj.
            /// </summary>
            [FieldOffset(64)]
            public Matrix mWorldViewProjVector;
            /// <summary>
            /// UpdateConstants sets .w to 1 on every frame.
            /// </summary>
            [FieldOffset(128)]
            public Vector4 textureScale; // .x=texScaleU, .y=texScaleV, .z=lineWidth
            [FieldOffset(144)]	// has to be on 16 byte memory alligned postition. if used with other constant buffers
            public Vector4 tessellationFactor; // .x = tessellation factor
            /// <summary>
            /// basisT through basisW take the four rows of the spline basis matrix that
            /// UpdateConstants computes.
            /// </summary>
            [FieldOffset(160)]
            public Vector4 basisT;
            [FieldOffset(176)]
            public Vector4 basisU;
            [FieldOffset(192)]
            public Vector4 basisV;
            [FieldOffset(208)]
            public Vector4 basisW;
            /// <summary>
            /// Set by SetHighlightKEIndex and compared in the shaders. UpdateConstants does not
            /// overwrite it.
            /// </summary>
            [FieldOffset(224)]
            public UInt32 highlightKE;
            /// <summary>
            /// 1 when trafo reports a nonzero Y rotation, otherwise 0.
            /// </summary>
            [FieldOffset(228)]
            public UInt32 flagInvertLightness;
            [FieldOffset(232)]
            public float tangentlengthFactor;
            [FieldOffset(236)]
            public float lightnessScale;
            /// <summary>
            /// Filled from trafo's viewport size, not from the windowSizeX/Y fields of the class.
            /// </summary>
            [FieldOffset(240)]
            public UInt32 windowSizeXInPixels;
			[FieldOffset(244)]
			public UInt32 windowSizeYInPixels;
            /// <summary>
            /// Together with padding2, this extends the struct from 248 to the full 256 bytes.
            /// </summary>
            [FieldOffset(248)]
            public UInt32 padding1; // not used
            [FieldOffset(252)]
            public UInt32 padding2; // not used
        };
        /// <summary>
        /// CPU staging copy of the constant buffer. Setters write into it directly, and the GPU
        /// sees it only after UpdateConstants calls cb.UpdateValues.
        /// </summary>
        private ConstantBuffer cbValues;

        /// <summary>
        /// Zoom and SetZoomLevel pass their level to trafo without checking it against these
        /// bounds.
        /// </summary>
        public static int MinZoomIndex
        {
            get { return 0; }
        }
        public static int MaxZoomIndex
        {
            get { return (int)20; }
        }

        /// <summary>
        /// Individual shader stages. CreateAllShaders creates them and DestroyAllShaders disposes
        /// them; the shader sets below hold references to them.
        /// </summary>
        private PhxDX11HullShader hsBezier;
        private PhxDX11DomainShader dsBezier;
        private PhxDX11GeometryShader gsBezier;
        private PhxDX11PixelShader psTextureAndLightnessWithHighlighting;
        private PhxDX11PixelShader psTextureAndLightness;
        private PhxDX11PixelShader psSolidColor;
        private PhxDX11PixelShader psKEIndex;
        private PhxDX11PixelShader psKEIndexClear;
        private PhxDX11PixelShader psFillSolidColor;
        private PhxDX11VertexShader vsBezier;
        private PhxDX11InputLayout ilBezier;
        private PhxDX11VertexShader vsKEIndexClear;
        private PhxDX11InputLayout ilKEClear;
        private PhxDX11VertexShader vsTransforming;
        private PhxDX11HullShader hsSpline;
        private PhxDX11DomainShader dsSpline;
        private PhxDX11HullShader hsOverhauser;
        private PhxDX11DomainShader dsOverhauser;
        private PhxDX11GeometryShader gsBezierHighlightingOnly;
        private PhxDX11PixelShader psHighlightingOnly;
        private PhxDX11GeometryShader gsCrossHair;
        private PhxDX11VertexShader vsCrossHair;


        /// <summary>
        /// Each set bundles an input layout with vertex, hull, domain, geometry and pixel shaders.
        /// Many sets share the same shader objects and differ only in one stage.
        /// </summary>
        private PhxDX11ShaderSet hullShaderSetForDrawingSurface;
        private PhxDX11ShaderSet hullShaderSetForDrawingSurfaceTest;
        private PhxDX11ShaderSet hullShaderSetForDrawingSurfaceWithHighlighting;
        private PhxDX11ShaderSet hullShaderSetForKEIndices;
        private PhxDX11ShaderSet hullShaderSetForClearKEIndices;
        private PhxDX11ShaderSet hullShaderSetSpline;
        private PhxDX11ShaderSet hullShaderSetSplineHighlighting;
        private PhxDX11ShaderSet hullShaderSetSplineForKEIndices;
        private PhxDX11ShaderSet hullShaderSetSplineHighlightingOnly;
        private PhxDX11ShaderSet hullShaderSetOverhauser;
        private PhxDX11ShaderSet hullShaderSetOverhauserHighlighting;
        private PhxDX11ShaderSet hullShaderSetOverhauserForKEIndices;
        private PhxDX11ShaderSet hullShaderDrawRectangle;
        private PhxDX11VertexShader vsShapeEcho;
        private PhxDX11PixelShader psShapeEcho;
        private PhxDX11InputLayout ilShapeEcho;
        private PhxDX11ShaderSet hullShaderSetShapeEcho;
        private PhxDX11ShaderSet hullShaderSetLines;
        private PhxDX11InputLayout ilCrosshair;
        private PhxDX11ShaderSet hullShaderSetCrosshair;

        /// <summary>
        /// Copied into textureScale.Z by UpdateConstants on every RenderScene.
        /// </summary>
        private float activeLineWidth = 0.06f;

        /// <summary>
        /// Last size given to ResizeBuffers. Both start at 0, and CreateRenderTargets and
        /// SetSceneSize read them.
        /// </summary>
        private UInt32 windowSizeX;
        private UInt32 windowSizeY;

        public DXInterface()
        {
        }

        /// <summary>
        /// Order matters: shaders need dev, and cb and rectBuffer are created from dev too. Render
        /// targets are not made here; ResizeBuffers or GetDX9RenderTarget creates them later. trafo
        /// gets no viewport size until ResizeBuffers or SetSceneSize runs.
        /// </summary>
        public void CreateDevice()
        {
            dev = PhxDX11Device.CreateDevice();
            CreateAllShaders();
            ss = dev.CreateSamplerState();
            t = new PhxDX11Texture[3];
            sq = dev.CreateStatistics();
            // One array is reused for all three textures. It is sized for the largest texture (257
            // * 257 = 66049 entries), and each texture writes only its own w * h prefix with its
            // own row stride.
            UInt32[] pixels = new UInt32[512 * 512];
            for (int y = 0; y < 256; ++y)
            {
                for (int x = 0; x < 256; ++x)
                {
                    // Texture 0 has opaque black bands in rows 0-15 and 240-255 and opaque white
                    // in rows 16-239. That is 224 white rows, centred in the 256 rows.
                    if (y < 16 || y >= 240)
                    {
                        pixels[x + 256 * y] = 0xff000000;
                    }
                    else
                    {
                        UInt32 v = 0x00ffffff;
                        pixels[x + 256 * y] = 0xff000000 | v;
                    }
                }
            }
            t[0] = dev.CreateTexture(256, 256, pixels);
            {
                // Texture 1 is 257 by 257, so its row stride here is w (257), not 256.
                UInt32 h = 257;
                UInt32 w = 257;
                // The fixed seed makes the noise pattern the same on every run.
                System.Random r = new System.Random(4711);
                for (int y = 0; y < h; ++y)
                {
                    for (int x = 0; x < w; ++x)
                    {
                        UInt32 v = (UInt32)r.Next(0x10000);
                        // r.Next(0x10000) gives 0..65535. Taking % 128 gives 0..127, and 255 minus
                        // that gives 128..255, so every pixel is a light grey. For example, 300
                        // gives 44, then 211 (0xd3), stored as 0xffd3d3d3.
                        v = (v % 128);
                        v = 255 - v;
                        // Shifts bind tighter than |, so the same grey lands in all three colour
                        // bytes, with full alpha in the top byte.
                        pixels[x + w * y] = 0xff000000 | v << 16 | v << 8 | v;
                    }
                }
                t[1] = dev.CreateTexture(w, h, pixels);
            }
            {
                UInt32 h = 256;
                UInt32 w = 256;
                for (int y = 0; y < h; ++y)
                {
                    for (int x = 0; x < w; ++x)
                    {
                        // Texture 2 has fully transparent pixels (value 0, alpha 0) in rows 0-41
                        // and 213-255 and opaque white in rows 42-212. That is 171 white rows.
                        if (y < 42 || y >= 213)
                        {
                            pixels[x + 256 * y] = 0x00000000;
                        }
                        else
                        {
                            UInt32 v = 0x00ffffff;
                            pixels[x + 256 * y] = 0xff000000 | v;
                        }
                    }
                }
                t[2] = dev.CreateTexture(256, 256, pixels);
            }

            // Resets the selection and line width so a recreated device starts from the same state
            // as a new one.
            textureIndex = 0;
            activeLineWidth = 0.06f;

            cb = dev.CreateConstantBuffer<ConstantBuffer>();
            cbValues.tangentlengthFactor = 1.0f; // disable overhauser side effect

            trafo = new PhxDX11Transformation();

            // The selector lambda returns each vertex unchanged.
            rectBuffer = new PhxDX11RenderingBuffer<FloatVector3d>(
                dev, PhxDX11PrimitiveTopologyKind.PrimitiveTopologyTriangleStrip,
                v => v);

            // In triangle-strip order these four corners form the triangles (0,1,2) and (1,2,3),
            // which cover the square from 0.2 to 0.8 on both axes.
            FloatVector3d[] vertiges = new FloatVector3d[] {
                new FloatVector3d(0.2f, 0.2f, 0),
                new FloatVector3d(0.8f, 0.2f, 0),
                new FloatVector3d(0.2f, 0.8f, 0),
                new FloatVector3d(0.8f, 0.8f, 0),
            };
            rectBuffer.AppendData4(vertiges, 4, new int[1]);
            rectBuffer.SealBuffer();
        }

        public int GetDirectXVersion()
        {
            return PhxDX11Device.GetDirectXVersion();
        }

        /// <summary>
        /// Returns the colour target's surface handle and rebuilds the targets only when needed.
        /// </summary>
        public IntPtr ResizeBuffers(UInt32 windowSizeX, UInt32 windowSizeY)
        {
            // The change is detected against the previous size before the fields are overwritten.
            // The fields must be updated before CreateRenderTargets, which reads them.
            bool hasResized = this.windowSizeX != windowSizeX || this.windowSizeY != windowSizeY;
            this.windowSizeX = windowSizeX;
            this.windowSizeY = windowSizeY;

            // Fast path: the size is the same and the targets exist, so the existing surface is
            // returned without any GPU work.
            if (trafo != null && rt != null && hasResized == false)
            {
                return rt.GetSharedDX9Surface();
            }
            // Old targets are disposed before new ones are created at the new size, so the
            // previous surface handle stops being valid.
            if (rt != null)
            {
                rt.Dispose();
                rt = null;
            }
            if (rtHighlighting != null)
            {
                rtHighlighting.Dispose();
                rtHighlighting = null;
            }
            if (rtKEIndexes != null)
            {
                rtKEIndexes.Dispose();
                rtKEIndexes = null;
            }

            // The device viewport and trafo are both resized so that the projection matches the
            // new targets.
            if (dev != null)
            {
                dev.SetViewport(windowSizeX, windowSizeY);
            }
            if (trafo != null)
            {
                trafo.SetViewportPixelSize(windowSizeX, windowSizeY);
            }
            CreateRenderTargets();
            IntPtr dx9surface = rt.GetSharedDX9Surface();
            return dx9surface;
        }

        public void GetWindowSize(out UInt32 windowSizeX, out UInt32 windowSizeY)
        {
            windowSizeX = this.windowSizeX;
            windowSizeY = this.windowSizeY;
        }

        /// <summary>
        /// Disposes the colour and KE-index targets. The next GetDX9RenderTarget or size-changing
        /// ResizeBuffers creates new ones.
        /// </summary>
        public void ReleaseRenderTargets()
        {
            if (rt != null)
            {
                rt.Dispose();
                rt = null;
            }
            if (rtKEIndexes != null)
            {
                rtKEIndexes.Dispose();
                rtKEIndexes = null;
            }
        }

        /// <summary>
        /// Unbinds sampler, texture, constant buffer and shader set from the device first, so
        /// nothing bound still refers to objects about to be disposed. The device itself goes last
        /// because every other object was created from it. Requires an earlier CreateDevice, since
        /// t is read without a null check. Render targets are handled by ReleaseRenderTargets, not
        /// here.
        /// </summary>
        public void ReleaseDevice()
        {
            if (trafo != null)
            {
                trafo.Dispose();
                trafo = null;
            }
            if (dev != null)
            {
                dev.ClearDepthStencilState();
                dev.ClearRasterizerState();
                dev.SetSamplerState(null);
                dev.SetTexture(null);
                dev.SetActiveConstantBuffer(null);
                dev.SetActiveShaderSet(null);
            }
            DestroyAllShaders();
            if (ss != null)
            {
                ss.Dispose();
                ss = null;
            }
            if (cb != null)
            {
                cb.Dispose();
                cb = null;
            }
            // Entries are null-checked one by one, then the whole array is dropped.
            for (int i = 0; i < t.Length; ++i)
            {
                PhxDX11Texture textureItem = t[i];
                if (textureItem != null)
                {
                    textureItem.Dispose();
                }
            }
            t = null;
            if (sq != null)
            {
                sq.Dispose();
                sq = null;
            }
            if (rectBuffer != null)
            {
                rectBuffer.Dispose();
                rectBuffer = null;
            }

            if (dev != null)
            {
                dev.Dispose();
                dev = null;
            }
        }

        /// <summary>
        /// The value is only stored here and reaches the shaders through UpdateConstants on the
        /// next RenderScene.
        /// </summary>
        public void SetLineWidth(float lineWidth)
        {
            activeLineWidth = lineWidth;
        }

        /// <summary>
        /// Staged only. UpdateConstants multiplies it by 0.4 to get the spline kappa, so 1.0 gives
        /// 0.4.
        /// </summary>
        public void SetTangentLenghtScaleFactor(float scaleFactor)
        {
            cbValues.tangentlengthFactor = scaleFactor;
        }

        /// <summary>
        /// Returns true only when the index changed, so the caller can decide whether to redraw.
        /// Any int is accepted because RenderScene wraps it into the texture array.
        /// </summary>
        public bool SetTextureIndex(int textureIndex)
        {
            if (this.textureIndex != textureIndex)
            {
                this.textureIndex = textureIndex;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Always reports no change; texture selection works only through SetTextureIndex.
        /// </summary>
        public bool SetTextureName(string name)
        {
            return false;
        }

        /// <summary>
        /// Uses exact float comparison and returns true if either U or V differs. Takes effect on
        /// the next UpdateConstants.
        /// </summary>
        public bool SetTextureScale(float tsU, float tsV)
        {
            if (cbValues.textureScale.X != tsU || cbValues.textureScale.Y != tsV)
            {
                cbValues.textureScale.X = tsU;
                cbValues.textureScale.Y = tsV;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Without trafo, outVector receives an unchanged copy of inVector and the result is false,
        /// so callers can tell that no transform happened.
        /// </summary>
        public bool TransformWorldToScreen(ref FloatVector3d inVector, ref FloatVector3d outVector)
        {
            Vector3 v4 = new Vector3(inVector.X, inVector.Y, inVector.Z);
            Vector3 vOut;
            vOut.X = v4.X;
            vOut.Y = v4.Y;
            vOut.Z = v4.Z;
            bool result;
            if (trafo != null)
            {
                trafo.TransformWorldToScreen(v4, ref vOut);
                result = true;
            }
            else
            {
                result = false;
            }
            outVector = new FloatVector3d(vOut.X, vOut.Y, vOut.Z);
            return result;
        }

        /// <summary>
        /// Returns true only on change. The index reaches the shaders with the next RenderScene.
        /// </summary>
        public bool SetHighlightKEIndex(UInt32 keIndex)
        {
            if (cbValues.highlightKE != keIndex)
            {
                cbValues.highlightKE = keIndex;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike TransformWorldToScreen, this has no trafo null check, so it needs CreateDevice to
        /// have run.
        /// </summary>
        public void TransformScreenToWorld(ref FloatVector3d inVector, ref FloatVector3d outVector)
        {
            Vector3 v4 = new Vector3(inVector.X, inVector.Y, inVector.Z);
            Vector3 vOut = default(Vector3);
            trafo.TransformScreenToWorld(v4, ref vOut);
            outVector = new FloatVector3d(vOut.X, vOut.Y, vOut.Z);
        }

        /// <summary>
        /// x and y are pixel coordinates in the KE-index target, which has the same size as the
        /// colour target.
        /// </summary>
        public UInt32 GetKEIndex(int x, int y)
        {
            if (rtKEIndexes == null)
            {
                return UInt32.MaxValue;
            }
            else
            {
                // Stored indices are offset by one. A stored 0 wraps to UInt32.MaxValue in
                // unsigned arithmetic (unchecked context), which is the same value returned when
                // no KE target exists, so callers see a single "no hit" value.
                return rtKEIndexes.ReadPixelAtPosition((UInt32)x, (UInt32)y) - 1;
            }
        }

        /// <summary>
        /// Returns false when there is no trafo; otherwise it returns trafo's own result.
        /// </summary>
        public bool Zoom(int level, float cx, float cy)
        {
            if (trafo != null)
            {
                return trafo.Zoom(level, cx, cy);
            }
            else
            {
                return false;
            }
        }

        public void SetTranslation(float x, float y)
        {
            if (trafo != null)
            {
                trafo.SetTranslation(x, y);
            }
        }

        /// <summary>
        /// Creates the targets on demand, using whatever windowSizeX/Y hold. Those are zero until
        /// ResizeBuffers has run.
        /// </summary>
        public System.IntPtr GetDX9RenderTarget()
        {
            if (rt == null)
            {
                CreateRenderTargets();
            }
            return rt.GetSharedDX9Surface();
        }

        /// <summary>
        /// The KE pass in RenderScene does not clear rtKEIndexes itself, so this must run between
        /// frames for GetKEIndex to stop seeing old indices.
        /// </summary>
        public void Clear()
        {
            if (rt != null)
            {
                rt.Clear();
            }
            if (rtKEIndexes != null)
            {
                rtKEIndexes.Clear();
            }
        }

        /// <summary>
        /// Reports trafo's viewport size, which ResizeBuffers and SetSceneSize set. Needs trafo.
        /// </summary>
        public void GetSize(ref Direct3dInterfaceTypes.SIZE size)
        {
            UInt32 w;
            UInt32 h;
            trafo.GetViewportPixelSize(out w, out h);
            size.Width = (int)w;
            size.Height = (int)h;
        }

        public void Translate(float tx, float ty)
        {
            trafo.Translate(tx, ty);
        }

        /// <summary>
        /// Every output is set to zero; sq is not read here.
        /// </summary>
        public void GetCounters(out int numVertices, out int numTriangles, out int videoMemBytesUsed, out int videoMemorySize, out int numBuffersUsed)
        {
            numVertices = 0;
            numTriangles = 0;
            videoMemBytesUsed = 0;
            videoMemorySize = 0;
            numBuffersUsed = 0;
        }

        public void RenderRect()
        {
        }

        /// <summary>
        /// A null or empty list becomes a null array with count 0 before the array overload runs.
        /// So an empty highlighting list does not trigger rendering on its own.
        /// </summary>
        public void RenderScene(List<IPhxDX11RenderingBuffer> allBuffers,
            List<IPhxDX11RenderingBuffer> gridBuffers,
            List<IPhxDX11RenderingBuffer> highlightingBuffers,
            bool renderKeIndices,
            IPhxDX11VertexBuffer vb,
            IPhxDX11IndexBuffer[] ibs,
            PhxDX11RenderTarget.ProcessImageCallback callback)
        {
            IPhxDX11RenderingBuffer[] allBuffersArray = null;
            IPhxDX11RenderingBuffer[] gridBuffersArray = null;
            IPhxDX11RenderingBuffer[] highlightingBuffersArray = null;
            var numAllBuffers = 0;
            var numGridBuffers = 0;
            var numHighlightingBuffers = 0;

            if (allBuffers != null && allBuffers.Count > 0)
            {
                allBuffersArray = allBuffers.ToArray();
                numAllBuffers = allBuffers.Count;
            }
            if (gridBuffers != null && gridBuffers.Count > 0)
            {
                gridBuffersArray = gridBuffers.ToArray();
                numGridBuffers = gridBuffers.Count;
            }
            if (highlightingBuffers != null && highlightingBuffers.Count > 0)
            {
                highlightingBuffersArray = highlightingBuffers.ToArray();
                numHighlightingBuffers = highlightingBuffers.Count;
            }

            RenderScene(
                allBuffersArray , numAllBuffers,
                gridBuffersArray, numGridBuffers,
                highlightingBuffersArray, numHighlightingBuffers,
                renderKeIndices, vb, ibs, callback);
        }


            /// <summary>
            /// Draw order is: colour pass into rt, optional indexed shape draws, copy to the echo
            /// buffer, highlight pass, resolve of rt, optional KE-index pass into rtKEIndexes, and
            /// a wait for the GPU. Requires CreateDevice and render targets.
            /// </summary>
            public void RenderScene(IPhxDX11RenderingBuffer[] allBuffers, int numAllBuffers,
            IPhxDX11RenderingBuffer[] gridBuffers, int numGridBuffers,
            IPhxDX11RenderingBuffer[] highlightingBuffers, int numHighlightingBuffers,
            bool renderKeIndices,
            IPhxDX11VertexBuffer vb,
            IPhxDX11IndexBuffer[] ibs,
            PhxDX11RenderTarget.ProcessImageCallback callback)
        {
            // A non-null highlightingBuffers is enough to render even when numHighlightingBuffers
            // is 0. The other two arrays also need a nonzero count.
            if ((allBuffers != null && numAllBuffers != 0) || (gridBuffers != null && numGridBuffers != 0) || highlightingBuffers != null)
            {
                // set the render state
                dev.SetRasterizerState(false);
                // The depth-stencil state is set to true for the colour pass. The highlight pass
                // switches it to false and the KE pass sets it back to true.
                dev.SetDepthStencilState(true);
                dev.SetSamplerState(ss);
                // The modulo keeps any nonnegative textureIndex within the three textures. For
                // example, an index of 4 selects t[1]. A negative remainder is shifted up by the
                // array length so negative indices also select a valid texture.
                dev.SetTexture(t[((textureIndex % t.Length) + t.Length) % t.Length]);
                // Constants are uploaded before cb is bound and before any draw, so every pass in
                // this frame sees the same values.
                UpdateConstants(trafo);

                dev.SetActiveConstantBuffer(cb);
                dev.SetRenderTarget(rt);
                if (allBuffers != null)
                {
                    for (var j = 0; j < numAllBuffers; j++)
                    {
                        var buffer = allBuffers[j];
                        // The shader set is chosen by topology. A topology that matches no branch
                        // is drawn with whichever set was active before it, for example the set
                        // from the previous buffer.
                        if (buffer.PrimitiveTopology == PhxDX11PrimitiveTopologyKind.PrimitiveTopologyBezier3)
                        {
                            dev.SetActiveShaderSet(hullShaderSetSpline);
                        }
                        else if (buffer.PrimitiveTopology == PhxDX11PrimitiveTopologyKind.PrimitiveTopologyTriangleList)
                        {
                            dev.SetActiveShaderSet(hullShaderSetForDrawingSurface);
                        }
                        else if (buffer.PrimitiveTopology == PhxDX11PrimitiveTopologyKind.PrimitiveTopologyLinelist)
                        {
                            dev.SetActiveShaderSet(hullShaderSetShapeEcho);
                        }
                        else if (buffer.PrimitiveTopology == PhxDX11PrimitiveTopologyKind.PrimitiveTopologySplineClipper)
                        {
                            dev.SetActiveShaderSet(hullShaderSetLines);
                        }
                        dev.RenderBuffer(buffer);
                    }
                }
                // Same topology mapping as the pass above, except that Bezier3 and triangle-list
                // buffers use the pixel-shader variants with highlighting.
                if (gridBuffers != null)
                {
                    for (var j = 0; j < numGridBuffers; j++)
                    {
                        var buffer = gridBuffers[j];
                        if (buffer.PrimitiveTopology == PhxDX11PrimitiveTopologyKind.PrimitiveTopologyBezier3)
                        {
                            dev.SetActiveShaderSet(hullShaderSetSplineHighlighting);
                        }
                        else if (buffer.PrimitiveTopology == PhxDX11PrimitiveTopologyKind.PrimitiveTopologyTriangleList)
                        {
                            dev.SetActiveShaderSet(hullShaderSetForDrawingSurfaceWithHighlighting);
                        }
                        else if (buffer.PrimitiveTopology == PhxDX11PrimitiveTopologyKind.PrimitiveTopologyLinelist)
                        {
                            dev.SetActiveShaderSet(hullShaderSetShapeEcho);
                        }
                        else if (buffer.PrimitiveTopology == PhxDX11PrimitiveTopologyKind.PrimitiveTopologySplineClipper)
                        {
                            dev.SetActiveShaderSet(hullShaderSetLines);
                        }
                        dev.RenderBuffer(buffer);
                    }
                }
                // ibs must be non-null whenever vb is given. Every index buffer is drawn against
                // the same vertex buffer with the shape-echo set, and the rasterizer state is set
                // to true only around these draws and restored to false afterwards.
                if (vb != null)
                {
                    dev.SetRasterizerState(true);
                    dev.SetActiveShaderSet(hullShaderSetShapeEcho);
                    for (int i = 0; i < ibs.Length; i++)
                    {
                        dev.RenderIndexed(vb, ibs[i]);
                    }
                    dev.SetRasterizerState(false);
                }

                // copy echo shape to echo shape buffer
                rt.CopyRenderingBufferToEchoBuffer();

                // render highlighting
                dev.SetRenderTarget1(rt);

                // Point lists get a shader set only in this pass (the crosshair set). In the two
                // passes above they would use whatever set was active before them.
                if (highlightingBuffers != null)
                {
                    dev.SetDepthStencilState(false);
                    for (var j = 0; j < numHighlightingBuffers; j++)
                    {
                        var buffer = highlightingBuffers[j];
                        // The Bezier3 highlight set swaps both the geometry and the pixel shader
                        // for highlighting-only variants.
                        if (buffer.PrimitiveTopology == PhxDX11PrimitiveTopologyKind.PrimitiveTopologyBezier3)
                        {
                            dev.SetActiveShaderSet(hullShaderSetSplineHighlightingOnly);
                        }
                        else if (buffer.PrimitiveTopology == PhxDX11PrimitiveTopologyKind.PrimitiveTopologyTriangleList)
                        {
                            dev.SetActiveShaderSet(hullShaderSetForDrawingSurfaceWithHighlighting);
                        }
                        else if (buffer.PrimitiveTopology == PhxDX11PrimitiveTopologyKind.PrimitiveTopologyLinelist)
                        {
                            dev.SetActiveShaderSet(hullShaderSetShapeEcho);
                        }
                        else if (buffer.PrimitiveTopology == PhxDX11PrimitiveTopologyKind.PrimitiveTopologySplineClipper)
                        {
                            dev.SetActiveShaderSet(hullShaderSetLines);
                        }
                        else if (buffer.PrimitiveTopology == PhxDX11PrimitiveTopologyKind.PrimitiveTopologyPointlist)
                        {
                            dev.SetActiveShaderSet(hullShaderSetCrosshair);	// crosshair
                        }
                        dev.RenderBuffer(buffer);
                    }
                }
                // Runs after the last draw into rt, so both colour and highlight passes are part
                // of what it resolves.
                rt.ResolveOversampling();

                // render KEIndex-Bezier
                dev.SetRenderTarget(rtKEIndexes);
                // Only allBuffers are drawn here, with numAllBuffers as the bound. A null
                // allBuffers with count 0 draws nothing.
                if (renderKeIndices)
                {
                    dev.SetDepthStencilState(true);
                    for (var j = 0; j < numAllBuffers; j++)
                    {
                        var buffer = allBuffers[j];
                        // Every topology other than Bezier3 uses the surface KE set, including
                        // line and point lists.
                        if (buffer.PrimitiveTopology == PhxDX11PrimitiveTopologyKind.PrimitiveTopologyBezier3)
                        {
                            dev.SetActiveShaderSet(hullShaderSetSplineForKEIndices);
                        }
                        else
                        {
                            dev.SetActiveShaderSet(hullShaderSetForKEIndices);
                        }
                        dev.RenderBuffer(buffer);
                    }
                }

                // wait for rendering completion to get proper viusal hit test results
                // Without this the next frame may be rendered in parallel with this frame, which is fine for rendering the next frame,
                // but if the hit test is executed it will access this unfinished frame and will deliver wront  test restult
                this.WaitForRenderingCompletion();
            }
        }

        public void GetTranslation(out float tx, out float ty)
        {
            trafo.GetTranslation(out tx, out ty);
        }

        public float GetZoomLevel()
        {
            return trafo.GetZoomLevel();
        }

        /// <summary>
        /// Both positions are converted to Vector3 and passed to trafo.SetZoomLevel, whose result
        /// is returned.
        /// </summary>
        public bool SetZoomLevel(float zoomIndex, FloatVector3d posInWorldCoordinates, FloatVector3d posInScreenCoordinates)
        {
            Vector3 v4 = new Vector3(posInWorldCoordinates.X, posInWorldCoordinates.Y, posInWorldCoordinates.Z);
            Vector3 v5 = new Vector3(posInScreenCoordinates.X, posInScreenCoordinates.Y, posInScreenCoordinates.Z);

            return trafo.SetZoomLevel(zoomIndex, v4, v5);
        }

        public float GetYRotation()
        {
            return trafo.GetYRotation();
        }

        /// <summary>
        /// A nonzero rotation also sets flagInvertLightness on the next UpdateConstants.
        /// </summary>
        public void SetYRotation(float yRotation)
        {
            trafo.SetYRotation(yRotation);
        }

        /// <summary>
        /// Reapplies the stored window size to the device and to trafo before setting the scene
        /// rectangle. Arguments go as X min, X max, Y min, Y max; Z is ignored.
        /// </summary>
        public void SetSceneSize(FloatVector3d minScene, FloatVector3d maxScene)
        {
            dev.SetViewport(windowSizeX, windowSizeY);
            trafo.SetViewportPixelSize((UInt32)windowSizeX, (UInt32)windowSizeY);
            trafo.SetSceneRectangle(minScene.X, maxScene.X, minScene.Y, maxScene.Y);
        }
        /// <summary>
        /// Both targets use the same width and height, so GetKEIndex's pixel coordinates line up
        /// with the colour image.
        /// </summary>
        private void CreateRenderTargets()
        {
            rt = dev.CreateRenderTargetRGBA(windowSizeX, windowSizeY, 4);

            rtKEIndexes = dev.CreateRenderTargetUINT(windowSizeX, windowSizeY);

        }
        /// <summary>
        /// Blocks until the device has finished the queued work. RenderScene calls this at the end
        /// for hit testing.
        /// </summary>
        private void WaitForRenderingCompletion()
        {
            dev.WaitForRenderingCompletion();
        }

        /// <summary>
        /// Must run after dev exists. Each CreateVertexShader call fills both a shader and its
        /// input layout through ref parameters.
        /// </summary>
        private void CreateAllShaders()
        {
            // Offsets: TEXCOORD float4 at 0, position float2 at 16, colour at 24, KEINDEX at 28,
            // then four floats at 32, 36, 40 and 44. That gives a 48-byte vertex, which must match
            // the vertex struct in the rendering buffers.
            PhxDX11InputElementDescription[] inputDesc = {
				new PhxDX11InputElementDescription(0, InputFormat.RGBA32_FLOAT, 0, 0,	   InputClassification.InputPerVertexData, 0, "TEXCOORD"),
				new PhxDX11InputElementDescription(0, InputFormat.RG32_FLOAT, 0, 16,   InputClassification.InputPerVertexData, 0, "SV_POSITION"),
				new PhxDX11InputElementDescription(0, InputFormat.RGBA8_UNORM , 0, 24,InputClassification.InputPerVertexData, 0, "COLOR"  ),
				new PhxDX11InputElementDescription(0, InputFormat.R32_UINT    , 0, 28, InputClassification.InputPerVertexData, 0, "KEINDEX"),
				new PhxDX11InputElementDescription(0, InputFormat.R32_FLOAT   , 0, 32,   InputClassification.InputPerVertexData, 0, "OUTBOUND_Z"),
				new PhxDX11InputElementDescription(0, InputFormat.R32_FLOAT   , 0, 36,   InputClassification.InputPerVertexData, 0, "INBOUND_Z"),
				new PhxDX11InputElementDescription(0, InputFormat.R32_FLOAT   , 0, 40,   InputClassification.InputPerVertexData, 0, "OUTBOUND_LIGHTNESS"),
				new PhxDX11InputElementDescription(0, InputFormat.R32_FLOAT   , 0, 44,   InputClassification.InputPerVertexData, 0, "INBOUND_LIGHTNESS")
            };

            // A single float3 position, 12 bytes per vertex.
            PhxDX11InputElementDescription[] inputDesc2 =
            {
                new PhxDX11InputElementDescription(0, InputFormat.RGB32_FLOAT, 0, 0, InputClassification.InputPerVertexData, 0, "SV_POSITION"),
            };
            // float4 position plus a packed colour, 20 bytes per vertex. The crosshair layout
            // below is identical.
            PhxDX11InputElementDescription[] inputDescShapeEcho =
            {
                new PhxDX11InputElementDescription(0, InputFormat.RGBA32_FLOAT, 0, 0,	   InputClassification.InputPerVertexData, 0, "SV_POSITION"),
                new PhxDX11InputElementDescription(0, InputFormat.RGBA8_UNORM , 0, 16,InputClassification.InputPerVertexData, 0, "COLOR"  ),
            };
            PhxDX11InputElementDescription[] inputDescCrossair =
            {
                new PhxDX11InputElementDescription(0, InputFormat.RGBA32_FLOAT, 0, 0,	   InputClassification.InputPerVertexData, 0, "SV_POSITION"),
                new PhxDX11InputElementDescription(0, InputFormat.RGBA8_UNORM , 0, 16,InputClassification.InputPerVertexData, 0, "COLOR"  ),
            };

            // create all cusrom shader
            hsBezier = dev.CreateHullShader(104, "BezierHS");
            // The string names the entry point in the shader code.
            dsBezier = dev.CreateDomainShader(105, "BezierDS");
            gsBezier = dev.CreateGeometryShader(106, "BezierGS");
            psTextureAndLightnessWithHighlighting = dev.CreatePixelShader(101, "TextureAndLightnessWithHighlightingPS");
            psTextureAndLightness = dev.CreatePixelShader(107, "TextureAndLightnessPS");
            psSolidColor = dev.CreatePixelShader(108, "SolidColorPS");
            psKEIndex = dev.CreatePixelShader(109, "KEIndexPS");
            psKEIndexClear = dev.CreatePixelShader(110, "KEIndexClearPS");
            psFillSolidColor = dev.CreatePixelShader(111, "PSFillSolidColor");
            psShapeEcho = dev.CreatePixelShader(118, "PS_ShapeEcho");

            dev.CreateVertexShader(102, inputDesc, "BezierVS", "BezierIL", ref vsBezier, ref ilBezier);
            dev.CreateVertexShader(103, inputDesc2, "VS_KEIndexClear", "IL_KEIndexClear", ref vsKEIndexClear, ref ilKEClear);
            dev.CreateVertexShader(117, inputDescShapeEcho, "VS_ShapeEcho", "IL_ShapeEcho", ref vsShapeEcho, ref ilShapeEcho);

            vsTransforming = dev.CreateVertexShader(114, "vsTransforming");


            hsSpline = dev.CreateHullShader(112, "SplineHS");
            dsSpline = dev.CreateDomainShader(113, "SplineDS");

            hsOverhauser = dev.CreateHullShader(120, "OverhauserHS");
            dsOverhauser = dev.CreateDomainShader(119, "OverhauserDS");
            gsBezierHighlightingOnly = dev.CreateGeometryShader(121, "BezierGSHighlightingOnly");
            psHighlightingOnly = dev.CreatePixelShader(122, "PSHighlightingOnly");

            // crosshair
            gsCrossHair = dev.CreateGeometryShader(123, "GSCrossHair");
            dev.CreateVertexShader(124, inputDescCrossair, "VSCrossHair", "IL_Crosshair", ref vsCrossHair, ref ilCrosshair);

            // compose shader sets from custem shader and embedded shader

            hullShaderSetForDrawingSurface = new PhxDX11ShaderSet(ilBezier, vsBezier, hsBezier, dsBezier, gsBezier, psTextureAndLightness);

            // The three surface sets share layout, vertex, hull, domain and geometry stages and
            // differ only in the pixel shader: plain, with highlighting, or writing KE indices.
            hullShaderSetForDrawingSurfaceWithHighlighting = new PhxDX11ShaderSet(ilBezier, vsBezier, hsBezier, dsBezier, gsBezier, psTextureAndLightnessWithHighlighting);
            hullShaderSetForKEIndices = new PhxDX11ShaderSet(ilBezier, vsBezier, hsBezier, dsBezier, gsBezier, psKEIndex);

            // Sets with null hull, domain and geometry slots use only the vertex and pixel stages.
            hullShaderSetForClearKEIndices = new PhxDX11ShaderSet(ilKEClear, vsKEIndexClear, null, null, null, psKEIndexClear);
            hullShaderSetForDrawingSurfaceTest = new PhxDX11ShaderSet(ilKEClear, vsKEIndexClear, null, null, null, psFillSolidColor);

            // The spline sets replace the hull and domain shaders and keep the rest of the surface
            // pipeline.
            hullShaderSetSpline = new PhxDX11ShaderSet(ilBezier, vsBezier, hsSpline, dsSpline, gsBezier, psTextureAndLightness);

            hullShaderSetSplineHighlighting = new PhxDX11ShaderSet(ilBezier, vsBezier, hsSpline, dsSpline, gsBezier, psTextureAndLightnessWithHighlighting);
            hullShaderSetSplineForKEIndices = new PhxDX11ShaderSet(ilBezier, vsBezier, hsSpline, dsSpline, gsBezier, psKEIndex);
            hullShaderSetSplineHighlightingOnly = new PhxDX11ShaderSet(ilBezier, vsBezier, hsSpline, dsSpline, gsBezierHighlightingOnly, psHighlightingOnly);

            hullShaderSetOverhauser = new PhxDX11ShaderSet(ilBezier, vsBezier, hsOverhauser, dsOverhauser, gsBezier, psTextureAndLightness);
            hullShaderSetOverhauserHighlighting = new PhxDX11ShaderSet(ilBezier, vsBezier, hsOverhauser, dsOverhauser, gsBezier, psTextureAndLightnessWithHighlighting);
            hullShaderSetOverhauserForKEIndices = new PhxDX11ShaderSet(ilBezier, vsBezier, hsOverhauser, dsOverhauser, gsBezier, psKEIndex);

            hullShaderDrawRectangle = new PhxDX11ShaderSet(ilKEClear, vsTransforming, null, null, null, psFillSolidColor);

            // The shape-echo set and the lines set are built from the same shaders, so line-list
            // and spline-clipper buffers draw the same way.
            hullShaderSetShapeEcho = new PhxDX11ShaderSet(ilShapeEcho, vsShapeEcho, null, null, null, psShapeEcho);
            hullShaderSetLines = new PhxDX11ShaderSet(ilShapeEcho, vsShapeEcho, null, null, null, psShapeEcho);

            // The crosshair has no tessellation stages, but a geometry shader sits between its
            // vertex and pixel stages.
            hullShaderSetCrosshair = new PhxDX11ShaderSet(ilCrosshair, vsCrossHair, null, null, gsCrossHair, psSolidColor);
        }
        /// <summary>
        /// Every Dispose is guarded by a null check, so this also works after CreateAllShaders
        /// stopped partway or after an earlier call.
        /// </summary>
        private void DestroyAllShaders()
        {
            // dispose all custom shader
            if (hsBezier != null) { hsBezier.Dispose(); }
            if (dsBezier != null) { dsBezier.Dispose(); }
            if (gsBezier != null) { gsBezier.Dispose(); }
            if (psTextureAndLightnessWithHighlighting != null) { psTextureAndLightnessWithHighlighting.Dispose(); }
            if (psTextureAndLightness != null) { psTextureAndLightness.Dispose(); }
            if (psSolidColor != null) { psSolidColor.Dispose(); }
            if (psKEIndex != null) { psKEIndex.Dispose(); }
            if (psKEIndexClear != null) { psKEIndexClear.Dispose(); }
            if (psFillSolidColor != null) { psFillSolidColor.Dispose(); }
            if (psShapeEcho != null)
            {
                psShapeEcho.Dispose();
                psShapeEcho = null;
            }
            if (vsShapeEcho != null)
            {
                vsShapeEcho.Dispose();
                vsShapeEcho = null;
            }
            if (vsTransforming != null)
            {
                vsTransforming.Dispose();
                vsTransforming = null;
            }
            if (vsBezier != null) { vsBezier.Dispose(); }
            if (ilBezier != null) { ilBezier.Dispose(); }
            if (ilShapeEcho != null) { ilShapeEcho.Dispose(); }
            if (vsKEIndexClear != null) { vsKEIndexClear.Dispose(); }
            if (ilKEClear != null) { ilKEClear.Dispose(); }
            if (hsSpline != null) { hsSpline.Dispose(); }
            if (dsSpline != null) { dsSpline.Dispose(); }
            if (hsOverhauser != null) { hsOverhauser.Dispose(); }
            if (dsOverhauser != null) { dsOverhauser.Dispose(); }
            if (gsBezierHighlightingOnly != null) { gsBezierHighlightingOnly.Dispose(); }
            if (psHighlightingOnly != null) { psHighlightingOnly.Dispose(); }

            if (gsCrossHair != null) { gsCrossHair.Dispose(); }
            if (vsCrossHair != null) { vsCrossHair.Dispose(); }
            if (ilCrosshair != null) { ilCrosshair.Dispose(); }

            // dispose all shadersets
            if (hullShaderSetForDrawingSurface != null) { hullShaderSetForDrawingSurface.Dispose(); }
            // The sets are disposed after the shaders they reference.
            if (hullShaderSetForDrawingSurfaceWithHighlighting != null) { hullShaderSetForDrawingSurfaceWithHighlighting.Dispose(); }
            if (hullShaderSetForKEIndices != null) { hullShaderSetForKEIndices.Dispose(); }
            if (hullShaderSetForClearKEIndices != null) { hullShaderSetForClearKEIndices.Dispose(); }
            if (hullShaderSetForDrawingSurfaceTest != null) { hullShaderSetForDrawingSurfaceTest.Dispose(); }
            if (hullShaderSetSpline != null) { hullShaderSetSpline.Dispose(); }
            if (hullShaderSetSplineHighlighting != null) { hullShaderSetSplineHighlighting.Dispose(); }
            if (hullShaderSetSplineHighlightingOnly != null) { hullShaderSetSplineHighlightingOnly.Dispose(); }
            if (hullShaderSetSplineForKEIndices != null) { hullShaderSetSplineForKEIndices.Dispose(); }
            if (hullShaderSetOverhauser != null) { hullShaderSetOverhauser.Dispose(); }
            if (hullShaderSetOverhauserHighlighting != null) { hullShaderSetOverhauserHighlighting.Dispose(); }
            if (hullShaderSetOverhauserForKEIndices != null) { hullShaderSetOverhauserForKEIndices.Dispose(); }

            // make all shaders unavailable
            hsBezier = null;
            // Fields are nulled so a later CreateDevice starts from empty slots.
            dsBezier = null;
            gsBezier = null;
            psTextureAndLightnessWithHighlighting = null;
            psTextureAndLightness = null;
            psSolidColor = null;
            psKEIndex = null;
            psKEIndexClear = null;
            psFillSolidColor = null;
            vsBezier = null;
            ilBezier = null;
            vsKEIndexClear = null;
            ilKEClear = null;

            hullShaderSetForDrawingSurface = null;
            hullShaderSetForDrawingSurfaceWithHighlighting = null;
            hullShaderSetForKEIndices = null;
            hullShaderSetForClearKEIndices = null;
            hullShaderSetForDrawingSurfaceTest = null;
            hullShaderSetSpline = null;
            hullShaderSetSplineHighlighting = null;
            hullShaderSetSplineForKEIndices = null;
            hullShaderSetOverhauser = null;
            hullShaderSetOverhauserHighlighting = null;
            hullShaderSetOverhauserForKEIndices = null;

            ilCrosshair = null;
            vsCrossHair = null;
            gsCrossHair = null;
        }
        /// <summary>
        /// The parameter t is the transformation and hides the texture array field of the same
        /// name. The rest of the method reads trafo, which RenderScene passes in as t.
        /// </summary>
        private void UpdateConstants(PhxDX11Transformation t)
        {
            // HLSL constant buffers default to column-major matrices while System.Numerics is
            // row-major, so the matrix is uploaded transposed.
            cbValues.mWorldViewProj = t.GetTransposedWorldMatrix();
            cbValues.mWorldViewProjVector = cbValues.mWorldViewProj;
            cbValues.textureScale.Z = activeLineWidth;
            cbValues.textureScale.W = 1.0f;
            // Only .x carries the tessellation factor from trafo; the other components are zeroed
            // on every frame.
            cbValues.tessellationFactor.X = trafo.GetTesselatioonFactor();
            cbValues.tessellationFactor.Y = 0.0f;
            cbValues.tessellationFactor.Z = 0.0f;
            cbValues.tessellationFactor.W = 0.0f;
            // Any nonzero Y rotation, positive or negative, gives 1.
            cbValues.flagInvertLightness = (UInt32)(trafo.GetYRotation() != 0.0f ? 1 : 0);
            cbValues.lightnessScale = 1.5f;

            // convert from "Anzahl Linien entlang des Randes" to kappa parameter for Catmull-Rom-Spline Basis Matrix
            float kappa2;
            {
                // kappa2 = tangentlengthFactor * 0.4. With the default factor of 1.0 that is 0.4,
                // and a factor of 0.5 gives 0.2.
                const float SPLINE_MAXKAPPA = 0.4f;
                kappa2 = cbValues.tangentlengthFactor * SPLINE_MAXKAPPA;
            }

            // get Catmull-Rom-Spline Basis Matrix
            const int SPLINE_CATMULLROM = 7;
            // The spline type comes from casting the constant, and its basis depends on kappa2, so
            // a change to tangentlengthFactor changes all four basis rows.
            Phx.Infrastructure.Graphics.AllSplines.SplineBasisMatrix basis = Phx.Infrastructure.Graphics.AllSplines.GetBasisMatrix(
                (Phx.Infrastructure.Graphics.AllSplines.SplineType)(SPLINE_CATMULLROM),
                kappa2);

            // transfer Catmull-Rom-Spline Basis Matrix to DirectX
            cbValues.basisT = basis.Ft;
            cbValues.basisU = basis.Fu;
            cbValues.basisV = basis.Fv;
            cbValues.basisW = basis.Fw;

            UInt32 width;
            UInt32 height;
            // Reads trafo's viewport size, which ResizeBuffers keeps equal to the render target
            // size.
            trafo.GetViewportPixelSize(out width, out height);
            cbValues.windowSizeXInPixels = width;
            cbValues.windowSizeYInPixels = height;

            // Uploads the whole struct, including highlightKE and textureScale staged by the
            // setters.
            cb.UpdateValues(cbValues);
        }
    }

}
