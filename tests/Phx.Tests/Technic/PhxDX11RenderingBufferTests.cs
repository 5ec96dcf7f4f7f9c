/*
 * Each test builds a buffer on a new device, appends points with one of the append methods, seals
 * it, and reads the chunks back by reinterpreting their byte memory as 16-bit indices and
 * FloatVector3d vertices. Appending comes before SealBuffer, and the chunk reads and
 * UpdateVertexData come after it.
 */
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Native;
using Phx.Infrastructure.Graphics;
using Xunit;

namespace Phx.Tests.Technic
{
    // The rendering buffers of the fabric view (011 PhxDX11RenderingBuffer): the curves, grid lines
    // and cursor point it draws, gathered into chunks of vertex and 16-bit index buffers on the
    // device, with their tags and the box around them.
    public class PhxDX11RenderingBufferTests
    {
        /// <summary>
        /// The identity conversion stores each appended point unchanged, so vertices compare
        /// directly with the input.
        /// </summary>
        private static PhxDX11RenderingBuffer<FloatVector3d> NewBuffer(PhxDX11PrimitiveTopologyKind kind) => new PhxDX11RenderingBuffer<FloatVector3d>(new PhxDX11Device(), kind, v => v);

        /// <summary>
        /// Point i is (i, -i, i % 3); for example, point 5 is (5, -5, 2), so each vertex shows
        /// which point it came from.
        /// </summary>
        private static FloatVector3d[] Points(int count) => Enumerable.Range(0, count).Select(i => new FloatVector3d(i, -i, i % 3)).ToArray();

        private static ushort[] Indices(PhxDX11RenderingBufferPair pair) => MemoryMarshal.Cast<byte, ushort>(pair.ib.Memory).ToArray();

        private static FloatVector3d[] Vertices(PhxDX11RenderingBufferPair pair) => MemoryMarshal.Cast<byte, FloatVector3d>(pair.vb.Memory).ToArray();

        [Fact]
        public void Curves_go_to_the_device_in_order_with_their_tags_and_box()
        {
            var buffer = NewBuffer(PhxDX11PrimitiveTopologyKind.PrimitiveTopologyBezier3);
            var curves = Points(8);

            buffer.AppendData4(curves, 8, new[] { 7, 9 });
            // This append reuses tag 9, and Tags holds it only once.
            buffer.AppendData4(new[] { new FloatVector3d(-4, 20, 0), new FloatVector3d(1, 1, 0), new FloatVector3d(2, 2, 0), new FloatVector3d(3, 3, 0) }, 4, new[] { 9 });
            buffer.SealBuffer();

            Assert.Equal(12, buffer.TotalDataCount);
            Assert.Equal(new[] { 7, 9 }, buffer.Tags.OrderBy(t => t));
            FloatVector3d min = default, max = default;
            buffer.SurroundingCube(ref min, ref max);
            Assert.Equal(new FloatVector3d(-4, -7, 0), min);
            // Points 0 to 7 span x 0..7, y -7..0 and z 0..2; the added point (-4, 20, 0) pushes x
            // down to -4 and y up to 20.
            Assert.Equal(new FloatVector3d(7, 20, 2), max);
            Assert.Equal(1, buffer.GetNumBuffers());
            // The second call's indices continue from 8 instead of restarting at 0, because both
            // calls share one chunk.
            Assert.Equal(Enumerable.Range(0, 12).Select(i => (ushort)i), Indices(buffer.GetBuffer(0)));
            Assert.Equal(curves, MemoryMarshal.Cast<byte, FloatVector3d>(buffer.GetBuffer(0).vb.Memory).Slice(0, 8).ToArray());
        }

        [Fact]
        public void Spline_segments_take_four_points_each_clamped_to_their_own_spline()
        {
            var buffer = NewBuffer(PhxDX11PrimitiveTopologyKind.PrimitiveTopologyBezier3);

            buffer.AppendDataSpline(Points(3), 3, new[] { 1 });
            buffer.AppendDataSpline(Points(2), 2, new[] { 2 });
            buffer.SealBuffer();

            Assert.Equal(5, buffer.TotalDataCount);
            // Each segment takes four indices, and a neighbour past the ends is clamped to its own
            // spline. Three points give two segments, 0,0,1,2 and 0,1,2,2, and the two points
            // stored at 3 and 4 give one segment, 3,3,4,4. TotalDataCount counts the five points,
            // not the twelve indices.
            Assert.Equal(new ushort[] { 0, 0, 1, 2, 0, 1, 2, 2, 3, 3, 4, 4 }, Indices(buffer.GetBuffer(0)));
        }

        [Fact]
        public void Points_past_a_chunk_of_32767_go_to_the_next_chunk()
        {
            var buffer = NewBuffer(PhxDX11PrimitiveTopologyKind.PrimitiveTopologyPointlist);

            buffer.AppendData1(Points(40000), 40000);
            buffer.SealBuffer();

            Assert.Equal(2, buffer.GetNumBuffers());
            Assert.Equal(32767u, buffer.GetBuffer(0).IndexCount);
            Assert.Equal(40000u - 32767u, buffer.GetBuffer(1).IndexCount);
            // The second chunk starts at point 32767 and holds the remaining 7233 points.
            Assert.Equal(new FloatVector3d(32767, -32767, 32767 % 3), MemoryMarshal.Cast<byte, FloatVector3d>(buffer.GetBuffer(1).vb.Memory)[0]);
        }

        [Fact]
        public void Vertex_data_is_replaced_only_by_as_many_vertices_and_the_box_is_theirs()
        {
            var buffer = NewBuffer(PhxDX11PrimitiveTopologyKind.PrimitiveTopologyPointlist);
            buffer.AppendData1(new[] { new FloatVector3d(1, 2, 3) }, 1);
            buffer.SealBuffer();
            FloatVector3d min = default, max = default;

            // A count other than the stored one is refused, so the call returns false and the box
            // keeps the old point.
            Assert.False(buffer.UpdateVertexData(Points(2), 2));
            buffer.SurroundingCube(ref min, ref max);
            Assert.Equal(new FloatVector3d(1, 2, 3), min);

            Assert.True(buffer.UpdateVertexData(new[] { new FloatVector3d(-5, 0, 5000) }, 1));
            buffer.SurroundingCube(ref min, ref max);
            Assert.Equal(new FloatVector3d(-5, 0, 5000), min);
            Assert.Equal(new FloatVector3d(-5, 0, 5000), max);
            Assert.Equal(new FloatVector3d(-5, 0, 5000), MemoryMarshal.Cast<byte, FloatVector3d>(buffer.GetBuffer(0).vb.Memory)[0]);
        }

        [Fact]
        public void Vertex_data_replaced_over_several_chunks_keeps_each_chunk_on_its_own_points()
        {
            var buffer = NewBuffer(PhxDX11PrimitiveTopologyKind.PrimitiveTopologyBezier3);
            buffer.AppendData1(Points(40000), 40000);
            buffer.AppendDataSpline(Points(20000), 20000, new[] { 1 });
            buffer.SealBuffer();
            var filled = Enumerable.Range(0, buffer.GetNumBuffers()).Select(b => Vertices(buffer.GetBuffer(b))).ToArray();
            var lifted = Points(40000).Concat(Points(20000)).Select(p => new FloatVector3d(p.X, p.Y, p.Z + 10)).ToArray();

            // Each chunk was copied before the update, and the loop expects every chunk to hold
            // its own points raised by 10 in z, so the 60000 new points are split across the
            // chunks in the order they were appended.
            Assert.True(buffer.UpdateVertexData(lifted, 60000));

            for (var b = 0; b < filled.Length; b++)
            {
                Assert.Equal(filled[b].Select(p => new FloatVector3d(p.X, p.Y, p.Z + 10)), Vertices(buffer.GetBuffer(b)));
            }
        }
    }
}
