/*
 * Byte-sized flags for the needle bed sides; the value 3 means front and rear.
 */
using System;

namespace Phx.Components.Data.PatternData.State;

[Flags]
public enum MultiGaugeNeedleBedSide :
    byte
{
    Undefined = 0,

    FrontNeedleBed = 1 << 0,
    RearNeedleBed = 1 << 1,
}
