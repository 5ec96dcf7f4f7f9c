/*
 * Stores line matrices sparsely by row y and column x in nested dictionaries and tracks the extent
 * of the cells written through Set.
 */
using Phx.Components.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    internal class TemporaryRasterMatrix
    {
        private readonly Dictionary<int, Dictionary<int, LineMatrix>> temporaryMatrixOutside = new();
        private Range<int> xRange = Range<int>.Empty;
        private int minx = int.MaxValue;
        private int maxx = int.MinValue;
        private int miny = int.MaxValue;
        private int maxy = int.MinValue;

        public int MinX => minx;
        public int MaxX => maxx;
        public int MinY => miny;
        public int MaxY => maxy;

        /// <summary>
        /// Overwrites any matrix already at the cell and widens the X range and the min and max
        /// bounds to include it.
        /// </summary>
        public void Set(int y, int x, LineMatrix matrix)
        {
            if (!temporaryMatrixOutside.TryGetValue(y, out var temporaryMatrix))
            {
                temporaryMatrix = new Dictionary<int, LineMatrix>();
                temporaryMatrixOutside.Add(y, temporaryMatrix);
            }
            temporaryMatrix[x] = matrix;

            if (x < xRange.From)
            {
                xRange.From = x;
            }
            if (x > xRange.To)
            {
                xRange.To = x;
            }

            minx = Math.Min(minx, x);
            maxx = Math.Max(maxx, x);
            miny = Math.Min(miny, y);
            maxy = Math.Max(maxy, y);
        }

        /// <summary>
        /// A missing cell is created as an empty LineMatrix and stored, so later reads return the
        /// same instance; unlike Set, this leaves xRange and the min and max bounds unchanged.
        /// </summary>
        public LineMatrix Get(int y, int x)
        {
            if (!temporaryMatrixOutside.TryGetValue(y, out var temporaryMatrix))
            {
                temporaryMatrix = new Dictionary<int, LineMatrix>();
                temporaryMatrixOutside.Add(y, temporaryMatrix);
            }

            if (!temporaryMatrix.TryGetValue(x, out var matrix))
            {
                matrix = new LineMatrix();
                temporaryMatrix.Add(x, matrix);
            }

            return matrix;
        }

        /// <summary>
        /// Built from the row keys, so it also covers rows first touched by Get; with no rows,
        /// First throws.
        /// </summary>
        public Range<int> GetYRange()
        {
            var keys = temporaryMatrixOutside.Keys.ToList();
            keys.Sort();

            return new Range<int>(keys.First(), keys.Last());
        }

        public Range<int> GetXRange()
        {
            return xRange;
        }
    }
}
