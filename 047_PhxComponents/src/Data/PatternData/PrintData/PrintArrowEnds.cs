/*
 * Flags for which arrow ends get heads; Both is Start | End (1 | 2 = 3).
 */
using System;

namespace Phx.Components.Data.PatternData.PrintData
{
    [Flags]
    public enum PrintArrowEnds
    {
        None = 0,
        Start = 1,
        End = 2,
        Both = 3,
    }
}
