/*
 * Wraps Direct3D 11 objects for the rest of the program. The shader and input-layout classes each
 * own one native object and release it once, whether through Dispose or the finalizer. The index
 * buffer and the rendering buffer copy managed arrays into GPU buffers by pinning them for the
 * length of each CreateBuffer call. The rendering buffer gathers vertices and 16-bit indices in
 * reusable staging arrays and turns each full or final chunk into a vertex/index buffer pair; it
 * can later overwrite those vertex buffers with new data of the same total length. The statistics
 * class brackets rendering with three GPU queries and blocks until their results are available.
 */
using Phx.Components.Native.DirectX.Direct3D11;
using Phx.Infrastructure.Graphics;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Native
{
    /// <summary>
    /// Holds one domain shader. The object built through the internal constructor takes ownership
    /// of that shader and releases it in Dispose.
    /// </summary>
    public class PhxDX11DomainShader : IDisposable
    {
        private bool disposed = false;

        internal DomainShader shader;

        /// <summary>
        /// Being private, this constructor stops outside code from creating a wrapper with no
        /// shader.
        /// </summary>
        private PhxDX11DomainShader()
        {
        }

        internal PhxDX11DomainShader(DomainShader shader)
        {
            this.shader = shader;
        }

        /// <summary>
        /// The disposed flag makes a second call, including the one from the finalizer after an
        /// explicit Dispose, return at once. Clearing the field drops the reference to the released
        /// shader.
        /// </summary>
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

        /// <summary>
        /// Covers wrappers that are never disposed explicitly; Dispose's flag keeps this from
        /// releasing the shader twice.
        /// </summary>
        ~PhxDX11DomainShader()
        {
            this.Dispose();
        }
    }
    /// <summary>
    /// Follows the same ownership and single-release pattern as PhxDX11DomainShader, for a geometry
    /// shader.
    /// </summary>
    public class PhxDX11GeometryShader : IDisposable
    {
        private bool disposed = false;

        internal GeometryShader shader;

        private PhxDX11GeometryShader()
        {
        }

        internal PhxDX11GeometryShader(GeometryShader shader)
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

        ~PhxDX11GeometryShader()
        {
            this.Dispose();
        }
    }
    /// <summary>
    /// Follows the same ownership and single-release pattern as PhxDX11DomainShader, for a hull
    /// shader.
    /// </summary>
    public class PhxDX11HullShader : IDisposable
    {
        private bool disposed = false;

        internal HullShader shader;

        private PhxDX11HullShader()
        {
        }

        internal PhxDX11HullShader(HullShader shader)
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

        ~PhxDX11HullShader()
        {
            this.Dispose();
        }
    }
    /// <summary>
    /// Makes an immutable GPU index buffer from an array of any value type, keeping the per-index
    /// byte size and the index count for the code that binds and draws with it.
    /// </summary>
    public class PhxDX11IndexBuffer<IType> : IPhxDX11IndexBuffer, IDisposable
        where IType : struct
    {
        private PhxDX11Device dev;
        private bool disposed = false;

        public D3DBuffer ib { get; private set; }
        public uint SizeOfIndex { get; private set; }
        public uint IndexCount { get; private set; }
        /// <summary>
        /// The whole array is uploaded at construction, so its length fixes IndexCount. Because
        /// Usage is Default and CPU access is None, this class has no way to change the contents
        /// afterwards.
        /// </summary>
        public PhxDX11IndexBuffer(PhxDX11Device dev, IType[] i)
        {
            this.dev = dev;
            // The byte size comes from the struct's layout size. For ushort that is 2 and for uint
            // it is 4, which tells the caller which index format matches.
            this.SizeOfIndex = PhxUtlSizeOfValueType.SizeOfStruct(typeof(IType));
            this.IndexCount = (uint)i.Length;


            var bufDesc = new BufferDescription();
            bufDesc.Usage = Usage.Default;
            // For example, six ushort indices give 2 * 6 = 12 bytes.
            bufDesc.ByteWidth = this.SizeOfIndex * (uint)i.Length;
            bufDesc.BindingOptions = BindingOptions.IndexBuffer;
            bufDesc.CpuAccessOptions = CpuAccessOptions.None;
            bufDesc.StructureByteStride = 0;

            var subResData = new SubresourceData();
            // Pinning stops the garbage collector from moving the array while its address is
            // handed to native code.
            GCHandle handleIndex = GCHandle.Alloc(i, GCHandleType.Pinned);
            IntPtr pointerIndex = handleIndex.AddrOfPinnedObject();
            subResData.SystemMemory = pointerIndex;
            subResData.SystemMemoryPitch = 1;
            subResData.SystemMemorySlicePitch = 1;
            ib = this.dev.CreateBuffer(bufDesc, new[] { subResData });
            // The handle is freed only after CreateBuffer has returned, because Direct3D 11 copies
            // the initial data while the buffer is being created.
            handleIndex.Free();
        }


        ~PhxDX11IndexBuffer()
        {
            this.Dispose();
        }
        /// <summary>
        /// Releases the buffer only once and also drops the device reference. After this, ib is
        /// null.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            ib?.Dispose();
            ib = null;
            dev = null;
        }
    }
    /// <summary>
    /// Managed description of one vertex-input element. It holds the values that ToDirectX passes
    /// on for building an input layout.
    /// </summary>
    public class PhxDX11InputElementDescription
    {
        internal uint semanticIndex;
        internal InputFormat format;
        internal uint inputSlot;
        internal uint alignedByteOffset;
        internal InputClassification inputSlotClass;
        internal uint instanceDataStepRate;
        internal string semanticName;
        public PhxDX11InputElementDescription(uint semanticIndex, InputFormat format, uint inputSlot, uint alignedByteOffset, InputClassification inputSlotClass, uint instanceDataStepRate, string semanticName)
        {
            this.semanticIndex = semanticIndex;
            this.format = format;
            this.inputSlot = inputSlot;
            this.alignedByteOffset = alignedByteOffset;
            this.inputSlotClass = inputSlotClass;
            this.instanceDataStepRate = instanceDataStepRate;
            this.semanticName = semanticName;
        }
        /// <summary>
        /// The enum casts carry numeric values across unchanged. InputFormat and
        /// InputClassification must therefore keep the numbering of the DirectX enums they are cast
        /// to.
        /// </summary>
        internal InputElementDescription ToDirectX()
        {
            return new InputElementDescription
            {
                SemanticIndex = this.semanticIndex,
                Format = (DirectX.Graphics.Format)this.format,
                InputSlot = this.inputSlot,
                AlignedByteOffset = this.alignedByteOffset,
                InputSlotClass = (DirectX.Direct3D11.InputClassification)this.inputSlotClass,
                InstanceDataStepRate = this.instanceDataStepRate,
                SemanticName = this.semanticName,
            };
        }
    }
    /// <summary>
    /// Follows the same ownership and single-release pattern as the shader wrappers, for an input
    /// layout.
    /// </summary>
    public class PhxDX11InputLayout : IDisposable
    {
        private bool disposed = false;

        internal InputLayout il;

        private PhxDX11InputLayout()
        {
        }

        internal PhxDX11InputLayout(InputLayout il)
        {
            this.il = il;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            if (il != null)
            {
                il.Dispose();
                il = null;
            }
        }

        ~PhxDX11InputLayout()
        {
            this.Dispose();
        }
    }
    /// <summary>
    /// Follows the same ownership and single-release pattern as PhxDX11DomainShader, for a pixel
    /// shader.
    /// </summary>
    public class PhxDX11PixelShader : IDisposable
    {
        private bool disposed = false;

        internal PixelShader shader;

        private PhxDX11PixelShader()
        {
        }

        internal PhxDX11PixelShader(PixelShader shader)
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

        ~PhxDX11PixelShader()
        {
            this.Dispose();
        }
    }
    /// <summary>
    /// Collects vertices for one primitive topology into staging arrays. FlushBuffer turns each
    /// chunk into a vertex/index buffer pair, so a single draw never needs more vertices than
    /// 16-bit indices can reach. Each chunk's vertices are a run of consecutive points from the
    /// data appended so far, beginning at the pair's FirstVertex. UpdateVertexData relies on this
    /// to refill every pair from one array. Append calls must come before SealBuffer, which drops
    /// the staging arrays.
    /// </summary>
    public class PhxDX11RenderingBuffer<VType> : IDisposable, IPhxDX11RenderingBuffer
        where VType : struct
    {
        /// <summary>
        /// Both limits equal 32768, so every index and vertex count fits the ushort counters and
        /// the 16-bit index format.
        /// </summary>
        private const int MaxNumIndices = 32768;
        private const int MaxNumVertices = 1 << 15;

        private PhxDX11Device dev;

        private ushort[] tmpIndexBuffer; //This buffer always contains MaxNumIndices items
        private VType[] tmpVertexBuffer; //This buffer always contains MaxNumVertices items
        private ushort numIndicesInBuffer;
        private ushort numVerticesInBuffer;
        /// <summary>
        /// Holds the finished chunks in creation order. UpdateVertexData depends on this order
        /// matching their FirstVertex offsets.
        /// </summary>
        private List<PhxDX11RenderingBufferPair> buffers;
        /// <summary>
        /// Sums the count passed to every append call. UpdateVertexData accepts only an array of
        /// exactly this length.
        /// </summary>
        private int totalCountOfData;
        // Position in the appended data of the pending chunk's first vertex.
        private int chunkFirstVertex;
        /// <summary>
        /// A set, so a tag passed more than once is stored once.
        /// </summary>
        private HashSet<int> tags;
        private bool disposed = false;
        private uint sizeOfVertex;
        private PhxDX11PrimitiveTopologyKind primitiveTopology;

        /// <summary>
        /// Gets the position out of a vertex so the buffer can track the bounding box of everything
        /// appended.
        /// </summary>
        public delegate FloatVector3d ExtractCoordinate(VType t);

        private ExtractCoordinate extCoord = null;
        /// <summary>
        /// Starting min at MaxValue and max at MinValue means the first point examined sets both
        /// corners.
        /// </summary>
        private FloatVector3d minCoord = new(float.MaxValue, float.MaxValue, float.MaxValue);
        private FloatVector3d maxCoord = new(float.MinValue, float.MinValue, float.MinValue);

        public PhxDX11RenderingBuffer(PhxDX11Device dev, PhxDX11PrimitiveTopologyKind primitiveTopology, ExtractCoordinate extCoord)
        {
            this.dev = dev;
            this.extCoord = extCoord;
            this.tmpIndexBuffer = new ushort[MaxNumIndices];
            this.tmpVertexBuffer = new VType[MaxNumVertices];
            this.numIndicesInBuffer = 0;
            this.numVerticesInBuffer = 0;
            this.sizeOfVertex = PhxUtlSizeOfValueType.SizeOfStruct(typeof(VType));
            this.primitiveTopology = primitiveTopology;
            this.buffers = new List<PhxDX11RenderingBufferPair>();
            this.tags = new HashSet<int>();
        }

        ~PhxDX11RenderingBuffer()
        {
            this.Dispose();
        }
        /// <summary>
        /// Releases the buffers of each chunk and drops the staging arrays and the device. The
        /// disposed flag makes a second call return at once.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            foreach (var i in buffers)
            {
                i.ib.Dispose();
                i.vb.Dispose();
            }
            buffers.Clear();
            buffers = null;
            tmpIndexBuffer = null;
            tmpVertexBuffer = null;
            dev = null;
        }

        /// <summary>
        /// Appends quads of four vertices each. It reads v[i] to v[i + 3] for every step, so count
        /// should be a multiple of 4 and no larger than v's length.
        /// </summary>
        public void AppendData4(VType[] v, int count, IEnumerable<int> tags)
        {
            foreach (var tag in tags)
                this.tags.Add(tag);
            totalCountOfData += count;
            // Without an extractor the bounding box stays at its initial inverted values.
            if (extCoord != null)
            {
                for (var i = 0; i < count; i += 1)
                {
                    var v2 = extCoord(v[i]);
                    minCoord = FloatVector3d.Min(minCoord, v2);
                    maxCoord = FloatVector3d.Max(maxCoord, v2);
                }
            }
            for (var i = 0; i < count;)
            {
                // Flushes only when the chunk is exactly full. Because chunks grow in steps of 4
                // from 0, they reach 32768 exactly, and a quad is never split across chunks.
                if (numVerticesInBuffer >= MaxNumVertices)
                {
                    FlushBuffer();
                }
                // Each index equals the slot it is written to.
                for (ushort j = 0; j < 4; j += 1)
                {
                    tmpIndexBuffer[numIndicesInBuffer + j] = (ushort)(numIndicesInBuffer + j);
                    tmpVertexBuffer[numVerticesInBuffer + j] = v[i + j];
                }
                i += 4;
                numVerticesInBuffer += 4;
                numIndicesInBuffer += 4;
            }
        }
        /// <summary>
        /// Appends single vertices, each with an index equal to its slot.
        /// </summary>
        public void AppendData1(VType[] v, int count)
        {
            totalCountOfData += count;
            if (extCoord != null)
            {
                for (var i = 0; i < count; i += 1)
                {
                    var v2 = extCoord(v[i]);
                    minCoord = FloatVector3d.Min(minCoord, v2);
                    maxCoord = FloatVector3d.Max(maxCoord, v2);
                }
            }
            for (var i = 0; i < count; i += 1)
            {
                // Flushes when one more vertex would reach the limit, so chunks built by this
                // method end at 32767 vertices.
                if (numVerticesInBuffer + 1 >= MaxNumVertices)
                {
                    FlushBuffer();
                }
                tmpIndexBuffer[numIndicesInBuffer] = numIndicesInBuffer;
                tmpVertexBuffer[numVerticesInBuffer] = v[i];
                numVerticesInBuffer += 1;
                numIndicesInBuffer += 1;
            }
        }
        /// <summary>
        /// Appends vertex pairs. It reads v[i] and v[i + 1], so count should be even.
        /// </summary>
        public void AppendData2(VType[] v, int count)
        {
            totalCountOfData += count;
            if (extCoord != null)
            {
                for (var i = 0; i < count; i += 1)
                {
                    var v2 = extCoord(v[i]);
                    minCoord = FloatVector3d.Min(minCoord, v2);
                    maxCoord = FloatVector3d.Max(maxCoord, v2);
                }
            }
            for (var i = 0; i < count;)
            {
                // Flushes while two slots are still free, keeping each pair in the same chunk.
                if (numVerticesInBuffer + 2 >= MaxNumVertices)
                {
                    FlushBuffer();
                }
                for (ushort j = 0; j < 2; j += 1)
                {
                    tmpIndexBuffer[numIndicesInBuffer + j] = (ushort)(numIndicesInBuffer + j);
                    tmpVertexBuffer[numVerticesInBuffer + j] = v[i + j];
                }
                i += 2;
                numVerticesInBuffer += 2;
                numIndicesInBuffer += 2;
            }
        }
        /// <summary>
        /// Appends one spline of count points. Each of its count - 1 segments receives four
        /// indices, for the points i - 1 to i + 2, while each point's vertex is copied only once.
        /// For example, with count = 3 and base b, three vertices are stored and the indices are
        /// [b, b, b+1, b+2] and [b, b+1, b+2, b+2].
        /// </summary>
        public void AppendDataSpline(VType[] v, int count, IEnumerable<int> tags)
        {
            foreach (var tag in tags)
                this.tags.Add(tag);
            totalCountOfData += count;
            if (extCoord != null)
            {
                for (var i = 0; i < count; i += 1)
                {
                    var v2 = extCoord(v[i]);
                    minCoord = FloatVector3d.Min(minCoord, v2);
                    maxCoord = FloatVector3d.Max(maxCoord, v2);
                }
            }
            // Tries to start a new chunk when the whole spline would not fit the free room. A
            // spline that is too long for any chunk is split by the check inside the loop.
            if (numVerticesInBuffer + count + 2 >= MaxNumVertices || numIndicesInBuffer + 4 * count + 2 >= MaxNumIndices)
            {
                FlushBuffer();
            }
            // Chunk slot of the spline's first point. Index -1 is clamped to this slot.
            var startBase = this.numVerticesInBuffer;
            var previousStop = -1;
            var startVertex = int.MaxValue;
            // Segment i needs points up to i + 2. Only those after the previous segment's last
            // point are copied, so after the first segment, which copies three, each segment
            // usually copies one more point.
            for (var i = 0; i < count - 1; i += 1)
            {
                var start = i - 1;
                var stop = i + 2;
                var firstVertex = previousStop + 1;
                previousStop = stop;
                // Clamps at the last point, so the final segment copies no new vertex.
                if (previousStop > count - 1)
                {
                    previousStop = count - 1;
                }
                for (var j = firstVertex; j <= previousStop; j += 1)
                {
                    this.tmpVertexBuffer[(int)this.numVerticesInBuffer] = v[j];
                    this.numVerticesInBuffer += 1;
                }
                startVertex = Math.Min(startVertex, firstVertex);
                for (var j = start; j <= stop; j += 1)
                {
                    // The only point below the first one copied is i - 1 = -1 at the start of the
                    // spline, and it repeats the first point.
                    if (j < startVertex)
                    {
                        this.tmpIndexBuffer[this.numIndicesInBuffer] = (ushort)startBase;
                    }
                    else if (j > previousStop)
                    {
                        // Point count, beyond the end, repeats the spline's last stored vertex.
                        this.tmpIndexBuffer[this.numIndicesInBuffer] = (ushort)(this.numVerticesInBuffer - 1);
                    }
                    else
                    {
                        // Converts a point number to a chunk slot, counting back from the newest
                        // copied point. For example, with base 0 after segment 0, 3 vertices are
                        // stored and previousStop is 2, so point j maps to j + 3 - 2 - 1 = j.
                        this.tmpIndexBuffer[this.numIndicesInBuffer] = (ushort)(j + this.numVerticesInBuffer - previousStop - 1);
                    }
                    this.numIndicesInBuffer += 1;
                }
                // Flushes when the next segment, with one new vertex and four indices, might not
                // fit.
                if (this.numVerticesInBuffer + 1 >= MaxNumVertices || this.numIndicesInBuffer + 4 >= MaxNumIndices)
                {
                    this.FlushBuffer();
                    // A following segment copies the points from start + 1 to previousStop again,
                    // so the new chunk then begins that many points back.
                    chunkFirstVertex -= i < count - 2 ? previousStop - start : 0;
                    // Resetting these lets the next segment copy its points i to i + 3 into the
                    // empty chunk, where they map to slots 0 to 3.
                    startVertex = int.MaxValue;
                    previousStop = start;
                    startBase = 0;
                }
            }
        }
        /// <summary>
        /// Replaces the contents of every stored vertex buffer from v, which has to list the points
        /// in the order they were appended. It returns false, changing nothing, when count differs
        /// from the appended total or v is shorter than count.
        /// </summary>
        public bool UpdateVertexData(VType[] v, int count)
        {
            if (count != totalCountOfData)
            {
                return false;
            }
            if (v.Length < count)
            {
                return false;
            }

            // The bounding box is rebuilt from the new data alone rather than merged with the old
            // one.
            minCoord = new(float.MaxValue, float.MaxValue, float.MaxValue);
            maxCoord = new(float.MinValue, float.MinValue, float.MinValue);
            if (extCoord != null)
            {
                for (var i = 0; i < count; i += 1)
                {
                    var v2 = extCoord(v[i]);
                    minCoord = FloatVector3d.Min(minCoord, v2);
                    maxCoord = FloatVector3d.Max(maxCoord, v2);
                }
            }

            // Walks the stored vertex buffers in the order they were created; each takes the
            // slice of v that starts at the first vertex its chunk was filled from.
            for (var bufferIndex = 0; bufferIndex < buffers.Count; bufferIndex += 1)
            {
                UpdateVertexBuffer(bufferIndex, v, buffers[bufferIndex].FirstVertex, count - buffers[bufferIndex].FirstVertex);
            }
            return true;
        }
        /// <summary>
        /// Returns the inverted initial corners when nothing has been measured, either because no
        /// points were appended or because there is no extractor.
        /// </summary>
        public void SurroundingCube(ref FloatVector3d min, ref FloatVector3d max)
        {
            min = minCoord;
            max = maxCoord;
        }
        /// <summary>
        /// Writes out the last partial chunk and frees the staging memory. After this, an Append
        /// call would index a null array.
        /// </summary>
        public void SealBuffer()
        {
            FlushBuffer();
            tmpIndexBuffer = null;
            tmpVertexBuffer = null;
        }
        /// <summary>
        /// Enumerates the list lazily, so changing the buffer list during the loop would break the
        /// enumeration.
        /// </summary>
        public IEnumerable<PhxDX11RenderingBufferPair> AllBuffers()
        {
            foreach (var i in buffers)
            {
                yield return i;
            }
        }
        public int GetNumBuffers()
        {
            return buffers.Count;
        }
        public PhxDX11RenderingBufferPair GetBuffer(int index)
        {
            return buffers[index];
        }
        public uint SizeOfVertex
        {
            get { return sizeOfVertex; }
        }
        public PhxDX11PrimitiveTopologyKind PrimitiveTopology
        {
            get { return primitiveTopology; }
        }
        public int TotalDataCount
        {
            get { return totalCountOfData; }
        }
        public IEnumerable<int> Tags
        {
            get { return tags; }
        }
        /// <summary>
        /// Turns the staged vertices and indices into a new buffer pair and resets the staging
        /// counters so the same arrays can be reused.
        /// </summary>
        private void FlushBuffer()
        {
            // An empty chunk makes no pair, so consecutive flushes and SealBuffer after an exact
            // flush add nothing.
            if (numVerticesInBuffer == 0)
                return;

            var pair = new PhxDX11RenderingBufferPair();

            //Create vertex buffer
            var bufDesc = new BufferDescription();
            bufDesc.Usage = Usage.Default;
            // Only the first numVerticesInBuffer entries of the staging array are read, because
            // ByteWidth limits the copy.
            bufDesc.ByteWidth = sizeOfVertex * numVerticesInBuffer;
            bufDesc.BindingOptions = BindingOptions.VertexBuffer;
            bufDesc.CpuAccessOptions = CpuAccessOptions.None;
            bufDesc.StructureByteStride = 0;
            var subResData = new SubresourceData();
            // The array is pinned only for the duration of the creation call, which copies the
            // data.
            GCHandle handleVertex = GCHandle.Alloc(this.tmpVertexBuffer, GCHandleType.Pinned);
            IntPtr pointerVertex = handleVertex.AddrOfPinnedObject();
            subResData.SystemMemory = pointerVertex;
            subResData.SystemMemoryPitch = 1;
            subResData.SystemMemorySlicePitch = 1;
            pair.vb = dev.CreateBuffer(bufDesc, new[] { subResData });
            handleVertex.Free();

            //Create index buffer
            bufDesc.Usage = Usage.Default;
            // Indices are ushort, so each takes 2 bytes. For example, 400 indices take 800 bytes.
            bufDesc.ByteWidth = sizeof(ushort) * (uint)numIndicesInBuffer;
            bufDesc.BindingOptions = BindingOptions.IndexBuffer;
            bufDesc.CpuAccessOptions = CpuAccessOptions.None;
            bufDesc.StructureByteStride = 0;
            GCHandle handleIndex = GCHandle.Alloc(this.tmpIndexBuffer, GCHandleType.Pinned);
            IntPtr pointerIndex = handleIndex.AddrOfPinnedObject();
            subResData.SystemMemory = pointerIndex;
            subResData.SystemMemoryPitch = 1;
            subResData.SystemMemorySlicePitch = 1;
            pair.ib = dev.CreateBuffer(bufDesc, new[] { subResData });
            pair.IndexCount = numIndicesInBuffer;
            // Takes the offset before it is advanced below. For a spline chunk split in
            // mid-spline, AppendDataSpline has already moved it back over the re-copied points.
            pair.FirstVertex = chunkFirstVertex;
            handleIndex.Free();

            PhxDX11UtlSetDebugName.Set(pair.ib, "IB " + primitiveTopology.ToString());
            PhxDX11UtlSetDebugName.Set(pair.vb, "VB " + primitiveTopology.ToString());

            buffers.Add(pair);
            // The next chunk starts right after the vertices just written.
            chunkFirstVertex += numVerticesInBuffer;
            numIndicesInBuffer = 0;
            numVerticesInBuffer = 0;
        }

        /// <summary>
        /// Overwrites the whole vertex buffer of one chunk with data read from v starting at
        /// element baseIndex. The buffer's size, not the count argument, decides how much is read.
        /// </summary>
        private void UpdateVertexBuffer(int bufferIndex, VType[] v, int baseIndex, int count)
        {
            var pair = buffers[bufferIndex];

            GCHandle handleIndex = GCHandle.Alloc(v, GCHandleType.Pinned);
            IntPtr base_ptr = handleIndex.AddrOfPinnedObject();
            // Converts the element offset into bytes. For example, a first vertex of 100 with
            // 32-byte vertices starts the copy 3200 bytes into v.
            IntPtr final_ptr = IntPtr.Add(base_ptr, baseIndex * (int)sizeOfVertex);
            dev.immediateContext.UpdateSubresource(pair.vb, 0, final_ptr, 0, 0);
            handleIndex.Free();
        }
    }
    /// <summary>
    /// Measures one stretch of rendering with three Direct3D 11 queries: pipeline statistics,
    /// occlusion, and stream-output statistics for stream 0. It copies their results into public
    /// fields. Begin and End calls must come in pairs.
    /// </summary>
    public class PhxDX11RenderingStatistics : IDisposable
    {
        public UInt64 InputAssemblerVertices;
        public UInt64 InputAssemblerPrimitives;
        public UInt64 VertexShaderInvocations;
        public UInt64 HullShaderInvocations;
        public UInt64 DomainShaderInvocations;
        public UInt64 GeometryShaderInvocations;
        public UInt64 GeometryShaderPrimitives;
        public UInt64 CInvocations;
        public UInt64 CPrimitives;
        public UInt64 PixelShaderInvocations;
        public UInt64 ComputeShaderInvocations;

        public UInt64 NumZTestsPassed;

        public UInt64 SoPrimitiveWrittenCount;
        public UInt64 SoPrimitivesStorageNeeded;

        private PhxDX11Device dev;
        private D3DQuery statisticsQuery;
        private D3DQuery zTestQuery;
        private D3DQuery soQuery;
        private bool disposed = false;
        ~PhxDX11RenderingStatistics()
        {
            this.Dispose();
        }
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            this.statisticsQuery.Dispose();
            this.zTestQuery.Dispose();
            this.soQuery.Dispose();
            this.dev = null;
        }
        /// <summary>
        /// Starts all three queries. Only work submitted to the immediate context before the
        /// matching End is counted.
        /// </summary>
        public void BeginStatisticsQuery()
        {
            this.dev.immediateContext.Begin(statisticsQuery);
            this.dev.immediateContext.Begin(zTestQuery);
            this.dev.immediateContext.Begin(soQuery);
        }
        /// <summary>
        /// Ends the queries, then waits for each result in turn, so the call blocks the CPU until
        /// the GPU has finished the measured work.
        /// </summary>
        public void EndStatisticsQuery()
        {
            this.dev.immediateContext.End(statisticsQuery);
            this.dev.immediateContext.End(zTestQuery);
            this.dev.immediateContext.End(soQuery);


            var len = statisticsQuery.DataSize;
            QueryDataPipelineStatistics data;
            // A GetData call with no output buffer only checks readiness. A result of 1, which is
            // S_FALSE, means the data is not ready yet, so the loop spins until it is.
            var res = this.dev.immediateContext.GetData(statisticsQuery, IntPtr.Zero, 0, 0);
            while (res == 1)
                res = this.dev.immediateContext.GetData(statisticsQuery, IntPtr.Zero, 0, 0);
            unsafe
            {
                // Copies the finished statistics into a stack struct whose size matches the
                // query's data size.
                this.dev.immediateContext.GetData(statisticsQuery, (IntPtr)(&data), (uint)sizeof(QueryDataPipelineStatistics), 0);
            }

            res = this.dev.immediateContext.GetData(zTestQuery, IntPtr.Zero, 0, 0);
            while (res == 1)
                res = this.dev.immediateContext.GetData(zTestQuery, IntPtr.Zero, 0, 0);
            ulong zData = 0;
            unsafe
            {
                // The occlusion result is a single 64-bit count of samples that passed the depth
                // and stencil tests.
                this.dev.immediateContext.GetData(zTestQuery, (IntPtr)(&zData), sizeof(ulong), 0);
            }

            res = this.dev.immediateContext.GetData(this.soQuery, IntPtr.Zero, 0, 0);
            while (res == 1)
                res = this.dev.immediateContext.GetData(this.soQuery, IntPtr.Zero, 0, 0);
            QueryDataStreamOutputStatistics soData;
            unsafe
            {
                // Gets the number of primitives written to stream 0 and the number that would have
                // needed storage.
                this.dev.immediateContext.GetData(soQuery, (IntPtr)(&soData), (uint)sizeof(QueryDataStreamOutputStatistics), 0);
            }

            this.InputAssemblerVertices = data.InputAssemblerVertices;
            this.InputAssemblerPrimitives = data.InputAssemblerPrimitives;
            this.VertexShaderInvocations = data.VertexShaderInvocations;
            this.HullShaderInvocations = data.HullShaderInvocations;
            this.DomainShaderInvocations = data.DomainShaderInvocations;
            this.GeometryShaderInvocations = data.GeometryShaderInvocations;
            this.GeometryShaderPrimitives = data.GeometryShaderPrimitives;
            this.CInvocations = data.CInvocations;
            this.CPrimitives = data.CPrimitives;
            this.PixelShaderInvocations = data.PixelShaderInvocations;
            this.ComputeShaderInvocations = data.ComputeShaderInvocations;

            this.NumZTestsPassed = zData;

            this.SoPrimitiveWrittenCount = soData.PrimitiveWrittenCount;
            this.SoPrimitivesStorageNeeded = soData.PrimitivesStorageNeeded;
        }
        /// <summary>
        /// Creates the three queries once and reuses them for every Begin/End pair. Debug names
        /// make them identifiable in graphics debugging tools.
        /// </summary>
        internal PhxDX11RenderingStatistics(PhxDX11Device dev)
        {
            this.dev = dev;
            var queryDes = new QueryDescription();

            queryDes.Query = Query.PipelineStatistics;
            queryDes.MiscellaneousQueryOptions = MiscellaneousQueryOptions.None;
            this.statisticsQuery = this.dev.CreateQuery(queryDes);
            PhxDX11UtlSetDebugName.Set(this.statisticsQuery, "StatisticsQuery");

            queryDes.Query = Query.Occlusion; // Number of Z-Tests passed
            queryDes.MiscellaneousQueryOptions = MiscellaneousQueryOptions.None;
            this.zTestQuery = this.dev.CreateQuery(queryDes);
            PhxDX11UtlSetDebugName.Set(this.zTestQuery, "zTestQuery");

            queryDes.Query = Query.StreamOutputStatisticsStream0;
            queryDes.MiscellaneousQueryOptions = MiscellaneousQueryOptions.None;
            this.soQuery = this.dev.CreateQuery(queryDes);
            PhxDX11UtlSetDebugName.Set(this.soQuery, "soQuery");
        }
    }
}
