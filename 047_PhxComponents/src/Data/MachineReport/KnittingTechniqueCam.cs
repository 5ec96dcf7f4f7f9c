/*
 * Combinable cam technique flags; Undef is zero, meaning no flag.
 */
using System;

namespace Phx.Components.Data.MachineReport;

[Flags]
public enum KnittingTechniqueCam
{
    Undef = 0,
    Standard = 1,
    PlushLeft = 2,
    PlushRight = 4,
    SplitFront = 8,
    SplitRear = 16
}
