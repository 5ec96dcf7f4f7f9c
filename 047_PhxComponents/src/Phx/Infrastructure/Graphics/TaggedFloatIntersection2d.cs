namespace Phx.Infrastructure.Graphics;

/// <summary>
/// An intersection of two tagged segments in float coordinates: the rational intersection
/// (<see cref="TaggedRatIntersection2d"/>) converted back to wale coordinates.
/// </summary>
public class TaggedFloatIntersection2d
{
    public readonly FloatVector2d Pos;
    public readonly int SegId1;
    public readonly int SegId2;
    /// <summary>
    /// T1 goes with SegId1 and T2 with SegId2.
    /// </summary>
    public readonly float T1;
    public readonly float T2;

    public TaggedFloatIntersection2d(FloatVector2d pos, int segId1, int segId2, float t1, float t2)
    {
        Pos = pos;
        SegId1 = segId1;
        SegId2 = segId2;
        T1 = t1;
        T2 = t2;
    }
}
