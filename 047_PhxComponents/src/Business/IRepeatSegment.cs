using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business;

/// <summary>
/// Interface representing a repeat segment of a knitting element's pattern.
/// Provides properties to define the segment's kind, start and end positions,
/// repeat count, direction, excess width, shape status, and indices.
/// </summary>
public interface IRepeatSegment
{
    RepeatSegmentKind RepeatSegmentKind { get; }
    int StartPosition { get; }
    int EndPosition { get; }
    int Count { get; }
    RepeatDirection RepeatDirection { get; }
    int CntExcessWidth { get; }
    ShapeStatus ShapeStatus { get; }
    int InsideShapeIndex { get; }
    int Number { get; }
    /// <summary>
    /// RepeatIndex is the only settable member, so a segment can be renumbered after creation while
    /// its kind, positions and count stay fixed.
    /// </summary>
    int RepeatIndex { get; set; }
}
