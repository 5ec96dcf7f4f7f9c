

namespace Phx.Components.Business;
/// <summary>
/// Segmentdefinition for the repeat edit mode
/// </summary>
internal class RepeatSegment : IRepeatSegment
{
    // properties
    public RepeatSegmentKind RepeatSegmentKind { get; set; }
    public int StartPosition { get; set; }
    /// <summary>
    /// Inclusive last needle, so a segment starting at 10 with Count 3 ends at 12; Count 0 gives
    /// StartPosition - 1.
    /// </summary>
    public int EndPosition => StartPosition + Count - 1;
    public int Count { get; set; }
    public RepeatDirection RepeatDirection { get; set; }
    /// <summary>
    /// Number of needles in this segment whose repeat-row symbol is OverWidth.
    /// </summary>
    public int CntExcessWidth { get; set; }
    public ShapeStatus ShapeStatus { get; set; }
    public int InsideShapeIndex { get; set; }
    /// <summary>
    /// Number of segment (redundancy)
    /// </summary>
    public int Number { get; set; }

    /// <summary>
    /// 0 = Startsegment, 1 = 1. Repeatsegment, ..., Endsegment until RepeatColumnIndex
    /// </summary>
    public int RepeatIndex { get; set; }

    /// <summary>
    /// Fixed-width fields keep the lines aligned when segments are listed one per line.
    /// </summary>
    public override string ToString()
    {
        return $"Number={Number,2}  {StartPosition,3} ..{EndPosition,3}  Count={Count,2}  ExcessW={CntExcessWidth}  {RepeatDirection}  {RepeatSegmentKind,-17}  RepeatI={RepeatIndex}  ShapeI={InsideShapeIndex}  Status={ShapeStatus}";
    }
}
