/*
 * Byte-sized flag bits for the Kw master piece and the docking sides; combine them with bitwise
 * OR.
 */
using System;

namespace Phx.Components.Data.PatternData.State;

[Flags]
public enum KwMasterAndDocking :
    byte
{
    Undefined = 0,

    KwMasterPiece = 1 << 0,
    KwDockingToLeft = 1 << 1,
    KwDockingToRight = 1 << 2,
}
