/*
 * Combinable flags for the knitting techniques a pattern uses.
 */
using System;

namespace Phx.Components.Data.MachineReport;

[Flags]
public enum KnittingTechniquePatternEnum
{
    /// <summary>
    /// Standard is zero, so HasFlag(Standard) is true for any value.
    /// </summary>
    Standard = 0,
    Plush = 1,
    FlexibleStitch = 2,
    FullyFashion = 4,
    Split = 8,
    Intarsia = 16,
    Jacquard = 32,
    Structure = 64,
    MultiGauge = 128,
    KnitAndWear = 256,
    Technique_1x1 = 512,
    Plating = 1024,
    Stixx = 2048,
    IntersystemicRacking = 4096,
    SecondStitchTension = 8192
}
