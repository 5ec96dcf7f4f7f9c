/*
 * Flags whose zero value is UndefinedFirstColumn; KeSegment is the only bit, 1.
 */
using System;

namespace Phx.Components.Business
{
    [Flags]
    public enum KaSegmentKind
    {
        UndefinedFirstColumn = 0,
        KeSegment = 1
    }
}
