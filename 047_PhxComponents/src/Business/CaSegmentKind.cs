/*
 * Bit flags naming segment kinds; values can combine, and Undefined (zero) means no bit is set.
 */
using System;

namespace Phx.Components.Business
{
    [Flags]
    public enum CaSegmentKind
    {
        Undefined = 0,
        ColorSegment = 1,
        KnitAreaBorderSegment = 1 << 1,
        PatternBorderSegment = 1 << 2,
        RepeatSegment = 1 << 3,
        InvalidSegment = 1 << 4,
    }
}
