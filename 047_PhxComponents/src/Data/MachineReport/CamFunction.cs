/*
 * Bit flags for cam functions that can be combined with bitwise OR; Undef is zero, meaning no
 * function is set.
 */
using System;

namespace Phx.Components.Data.MachineReport;

[Flags]
public enum CamFunction
{
    Undef = 0,
    Tuck = 1,
    Stitch = 2,
    ShortTuck = 4,
    ShortStitch = 8,
    LoopSinking = 16,
    SplitStitch = 32,
    PresserFeet = 64,
    DivStitchCam = 128,

    /// <summary>
    /// Transfer flags begin at 256, so they never overlap the knitting cam flags above.
    /// </summary>
    TransferToFront = 256,
    TransferToRear = 512,
    TransferToAddFront = 1024,
    TransferToAddRear = 2048,
    TransferFromFront = 4096,
    TransferFromRear = 8192,
    TransferFromAddFront = 16384,
    TransferFromAddRear = 32768
}
