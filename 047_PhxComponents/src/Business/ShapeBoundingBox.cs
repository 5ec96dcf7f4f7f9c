/*
 * Tracks the smallest axis-aligned rectangle around integer positions: the first Add sets Min and
 * Max to it, and later calls widen them per axis.
 */
using Phx.Components.Data;

namespace Phx.Components.Business
{
    /// <summary>
    /// The smallest rectangle holding every position added to it; an empty box holds none.
    /// </summary>
    internal struct ShapeBoundingBox
    {
        public bool IsEmpty { get; private set; } = true;

        public Position<int> Min { get; private set; }

        public Position<int> Max { get; private set; }

        /// <summary>
        /// This constructor lets the IsEmpty initializer run; default(ShapeBoundingBox) skips it
        /// and starts with IsEmpty false.
        /// </summary>
        public ShapeBoundingBox()
        {
        }

        public void Add(Position<int> position)
        {
            if (IsEmpty)
            {
                Min = position;
                Max = position;
                IsEmpty = false;
                return;
            }

            Min = new Position<int>(System.Math.Min(Min.X, position.X), System.Math.Min(Min.Y, position.Y));
            Max = new Position<int>(System.Math.Max(Max.X, position.X), System.Math.Max(Max.Y, position.Y));
        }
    }
}
