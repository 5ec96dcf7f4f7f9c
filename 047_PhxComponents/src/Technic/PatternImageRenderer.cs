/*
 * Declares two classes that only carry public mutable fields, mostly integers plus a
 * NeedleRangeMark; neither declares methods or constructors, so fields start at defaults.
 */
namespace Phx.Components.Technic;

public class MatchingInsertInfo
{
    public int fromPosKe;
    public int length;
    public int countInsert;
    public int toPosState;
    public Phx.Components.Data.PatternData.State.NeedleRangeMark rangeMark;
}

public class MatchingOutInfo
{
    public int firstMachtedKeRowIndex;
    public int fromPosKe;
    public int fromPosTileKe;
    public int length;
    public int toPosState;
    public Phx.Components.Data.PatternData.State.NeedleRangeMark rangeMark;
}
