/*
 * Encodes a module region as a three-bit number in bits 13 to 15, so values run from 0x0000 to
 * 0xE000.
 */
using System;


namespace Phx.Components.Data.PatternData.KnittingElements;

[M1PlusImport]
[Flags]
public enum ModuleRegionKind
{
    RegionStandardLeft = 0x0000,

    RegionStandardRight = 0x0001 << 13,

    Region1x1L1Left = 0x0002 << 13,

    Region1x1L1Right = 0x0003 << 13,

    RegionKwL0Left = 0x0004 << 13,

    RegionKwL0Right = 0x0005 << 13,

    RegionKwL1Left = 0x0006 << 13,

    RegionKwL1Right = 0x0007 << 13,
}

public static class ModuleRegionKindHelper
{
    /// <summary>
    /// NoRegions is 0x2000 minus 1, which is 0x1FFF: every bit below the region field is set.
    /// </summary>
    public const ModuleRegionKind NoRegions = ModuleRegionKind.RegionStandardRight - 1;

    /// <summary>
    /// AllRegions is 7 &lt;&lt; 13, which is 0xE000, with all three region bits set.
    /// </summary>
    public const ModuleRegionKind AllRegions = ModuleRegionKind.RegionKwL1Right;
}
