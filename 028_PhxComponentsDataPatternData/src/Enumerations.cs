#pragma warning disable SA1400 // Access modifier should be declared

namespace Phx.Components.Data.PatternData;

using System;
using Phx;

/// <summary>
/// Basic form element flags.
/// </summary>
[Flags]
[M1PlusImport]
[EnumNativeExport(false)]
public enum FormFlags
{
    /// <summary>
    /// Empty - no flag.
    /// </summary>
    Empty = 0,
    None = Empty,

    /// <summary>
    /// Set point / piece separation / limit.
    /// </summary>
    BasicSeparation = 0x0001,

    /// <summary>
    /// Docking on either the left or the right side.
    /// </summary>
    BasicDockingLeft = 0x0002,

    /// <summary>
    /// Docking on either the right borders.
    /// </summary>
    BasicDockingRight = 0x0004,

    /// <summary>
    /// Suspend up.
    /// </summary>
    BasicSuspendUp = 0x0008,

    /// <summary>
    /// Suspend down.
    /// </summary>
    BasicSuspendDown = 0x0010,

    /// <summary>
    /// Gore.
    /// </summary>
    BasicGore = 0x0020,

    /// <summary>
    /// Knit neck/hem joint element of left side from this piece/form, to the right side of next piece/form.
    /// </summary>
    BasicKnitThroughNeckLeft = 0x0080,

    /// <summary>
    /// Knit neck/hem joint element of right side from this piece/form, to the left side of next piece/form.
    /// </summary>
    BasicKnitThroughNeckRight = 0x0100,

    /// <summary>
    /// Any knit neck/hem joint element.
    /// </summary>
    AnyKnitThroughNecks = BasicKnitThroughNeckLeft | BasicKnitThroughNeckRight,

    /// <summary>
    /// Any suspends.
    /// </summary>
    AnySuspends = BasicSuspendUp | BasicSuspendDown,

    /// <summary>
    /// Any dockings.
    /// </summary>
    AnyDockings = BasicDockingLeft | BasicDockingRight,

    /// <summary>
    /// Reserved for narrowing and widening.
    /// </summary>
    ReservedForNarrowingAndWidening = 0b1111_1110_0000_0000,

    /// <summary>
    /// Fadeout.
    /// </summary>
    Fadeout = 0x100000,

    /// <summary>
    /// Extra stitch length.
    /// </summary>
    BorderStitchLengthFront = 0x200000,

    /// <summary>
    /// Extra stitch length.
    /// </summary>
    BorderStitchLengthRear = 0x400000,

    /// <summary>
    /// Extra stitch length.
    /// </summary>
    AnyBorderStitchLengths = BorderStitchLengthFront | BorderStitchLengthRear,

    /// <summary>
    /// For marking.
    /// </summary>
    Marking = 0x800000,
}

/// <summary>
/// Form basic flags as in SDP-file.
/// </summary>
[Flags]
public enum OldFormFlags : ushort
{
    /// <summary>
    /// Empty - no flag.
    /// </summary>
    Empty = 0,

    /// <summary>
    /// Set point / piece separation / limit.
    /// </summary>
    BasicSeparation = 0x0001,

    /// <summary>
    /// Docking on either the left or the right side.
    /// </summary>
    BasicDockingLeft = 0x0002,

    /// <summary>
    /// Docking on either the right borders.
    /// </summary>
    BasicDockingRight = 0x0004,

    /// <summary>
    /// Suspend up.
    /// </summary>
    BasicSuspendUp = 0x0008,

    /// <summary>
    /// Suspend down.
    /// </summary>
    BasicSuspendDown = 0x0010,

    /// <summary>
    /// Gore.
    /// </summary>
    BasicGore = 0x0020,

    /// <summary>
    /// Set a point without giving offsets.
    /// </summary>
    BasicShapeSeparation = 0x0040,

    /// <summary>
    /// Knit neck/hem joint element of left side from this piece/form, to the right side of next piece/form.
    /// </summary>
    BasicKnitThroughNeckLeft = 0x0080,

    /// <summary>
    /// Knit neck/hem joint element of right side from this piece/form, to the left side of next piece/form.
    /// </summary>
    BasicKnitThroughNeckRight = 0x0100,

    /// <summary>
    /// Any seperation.
    /// </summary>
    AnySeparations = BasicSeparation,

    /// <summary>
    /// Any knit neck/hem joint element.
    /// </summary>
    AnyKnitThroughNecks = BasicKnitThroughNeckLeft | BasicKnitThroughNeckRight,

    /// <summary>
    /// Any suspends.
    /// </summary>
    AnySuspends = BasicSuspendUp | BasicSuspendDown,

    /// <summary>
    /// Any dockings.
    /// </summary>
    AnyDockings = BasicDockingLeft | BasicDockingRight,

    /// <summary>
    /// Reserved for narrowing and widening.
    /// </summary>
    ReservedForNarrowingAndWidening = 0b1111_1110_0000_0000,
}

/// <summary>
/// Knitting technology.
/// </summary>
[M1PlusImport]
public enum KnittingTechnology
{
    /// <summary>
    /// Knit NeedlePattern for all needles.
    /// </summary>
    AllNeedles,

    /// <summary>
    /// Knit NeedlePattern 1x1.
    /// </summary>
    OneXOne,

    /// <summary>The technology ModuleRegions gives every region kind but the Forward ones; GetRegionKind maps a region to its Tuck kind for it.</summary>
    Kw,

    /// <summary>The technology ModuleRegions gives the Forward region kinds; GetRegionKind maps a region to its Forward kind for it.</summary>
    Rk,
}

/// <summary>
/// If a form is mirrored from another form.
/// </summary>
public enum MirrorKind
{
    /// <summary>
    /// Not mirrored.
    /// </summary>
    NotMirrored,

    /// <summary>
    /// Mirrored.
    /// </summary>
    Mirrored,
    None = NotMirrored,
    NoMirror = NotMirrored,
    Original = NotMirrored,
    /// <summary>
    /// Mirrored on the vertical axis: the right half mirrors the left (a mark's module opposite to
    /// NotMirrored; an element whose base points are read from its left half only, or drawn as one
    /// half doubled on the vertical axis).
    /// </summary>
    Vertical = Mirrored,
    OnVerticalAxis = Mirrored,
    MirroredVertical = Mirrored,
    VerticalOriginalShapeDoubled = Mirrored,
}
