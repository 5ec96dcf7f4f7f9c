/*
 * Byte-sized flags for the picture side; the value 3 combines front and back.
 */
using System;

namespace Phx.Components.Data.PatternData.State;

[Flags]
public enum PictureSide :
    byte
{
    Undefined = 0,
    FrontSide = 1 << 0,
    BackSide = 1 << 1,
}
