/*
 * Holds an immutable record of a RatVector2d position, two integer ids and two float values, all
 * set once by the constructor.
 */
namespace Phx.Infrastructure.Graphics;

public class TaggedRatIntersection2d
{
    public readonly RatVector2d Pos;
    public readonly int SegId1;
    public readonly int SegId2;
    public readonly float T1;
    public readonly float T2;

    /// <summary>
    /// Stores each argument as given, with no checks on the ids or float ranges.
    /// </summary>
    public TaggedRatIntersection2d(RatVector2d pos, int segId1, int segId2, float t1, float t2)
    {
        Pos = pos;
        SegId1 = segId1;
        SegId2 = segId2;
        T1 = t1;
        T2 = t2;
    }
}
