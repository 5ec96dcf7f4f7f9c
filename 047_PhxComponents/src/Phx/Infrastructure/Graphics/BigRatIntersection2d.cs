/*
 * Holds an exact rational intersection point and the ids of the two segments meeting there, all
 * set once in the constructor.
 */
using Phx.Components.Infrastructure.XNAMath;

namespace Phx.Infrastructure.Graphics
{
    public class BigRatIntersection2d
    {
        public readonly BigRatVector2d Pos;
        public readonly int SegId1;
        public readonly int SegId2;

        public BigRatIntersection2d(BigRatVector2d pos, int segId1, int segId2)
        {
            this.Pos = pos;
            this.SegId1 = segId1;
            this.SegId2 = segId2;
        }
    }
}
