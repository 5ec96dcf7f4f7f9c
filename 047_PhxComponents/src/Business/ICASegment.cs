/*
 * Read-only view of one segment: its kind, start and end positions, count and number.
 */
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Business;

public interface ICASegment
{
    CaSegmentKind CaSegmentKind { get; }

    int StartPosition { get; }

    int EndPosition { get; }

    int Count { get; }

    int Number { get; }
}
