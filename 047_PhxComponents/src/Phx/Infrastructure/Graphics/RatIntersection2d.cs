namespace Phx.Infrastructure.Graphics
{
    /// <summary>
    /// The crossing point of two line segments, with exact rational coordinates, and the ids of the
    /// two segments; the <see cref="RatVector2d"/> twin of <see cref="BigRatIntersection2d"/>.
    /// </summary>
    public class RatIntersection2d
    {
        public readonly RatVector2d Pos;
        public readonly int SegId1;
        public readonly int SegId2;

        public RatIntersection2d(RatVector2d pos, int segId1, int segId2)
        {
            this.Pos = pos;
            this.SegId1 = segId1;
            this.SegId2 = segId2;
        }
    }
}
