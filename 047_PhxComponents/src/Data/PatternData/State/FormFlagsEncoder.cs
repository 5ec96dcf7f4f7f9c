/*
 * Packs and unpacks a needle's FormFlags in two ways. Single-bit flags are added or removed in
 * place through ref parameters. The multi-bit border fields are read with Get and replaced with
 * Set, which return a new value the caller must store. The narrowing and widening accessors share
 * the overlap width and stepping direction bits, so the enum type chosen at the call decides how
 * the same bits are read. A decimal text form carries the whole value through ToString and
 * TryParse.
 */
using System.Globalization;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Reads and writes the parts of a needle's form flags. The basic flags are single bits of
/// <see cref="FormFlags"/>; the shape of a narrowing or widening border lies in
/// <see cref="FormFlags.ReservedForNarrowingAndWidening"/> (seven bits, a needle borders either a
/// narrowing or a widening): the narrowing look in the lowest two, the overlap width in the next
/// three, the stepping direction in the top two. A widening uses the same overlap width and
/// stepping direction fields. Written after FormPieceSeparationFlagsEncoder for the callers.
/// </summary>
public static class FormFlagsEncoder
{
    /// <summary>
    /// The look field covers bits 9 and 10, the overlap width bits 11 to 13, and the stepping
    /// direction bits 14 and 15.
    /// </summary>
    private const int LookShift = 9;
    private const int LookMask = 0b11;
    private const int OverlapWidthShift = 11;
    private const int OverlapWidthMask = 0b111;
    private const int SteppingDirectionShift = 14;
    private const int SteppingDirectionMask = 0b11;

    /// <summary>
    /// Add and Remove change the caller's variable directly; adding a bit already set or removing
    /// one already cleared leaves flags unchanged.
    /// </summary>
    public static void AddSeparation(ref FormFlags flags) => flags |= FormFlags.BasicSeparation;
    public static void RemoveSeparation(ref FormFlags flags) => flags &= ~FormFlags.BasicSeparation;

    public static void AddDockingLeft(ref FormFlags flags) => flags |= FormFlags.BasicDockingLeft;
    public static void RemoveDockingLeft(ref FormFlags flags) => flags &= ~FormFlags.BasicDockingLeft;
    public static void AddDockingRight(ref FormFlags flags) => flags |= FormFlags.BasicDockingRight;
    public static void RemoveDockingRight(ref FormFlags flags) => flags &= ~FormFlags.BasicDockingRight;
    /// <summary>
    /// Clears every bit of AnyDockings at once; RemoveSuspends and RemoveKnitThroughNecks work the
    /// same way with their combined masks.
    /// </summary>
    public static void RemoveDockings(ref FormFlags flags) => flags &= ~FormFlags.AnyDockings;

    public static void AddSuspendUp(ref FormFlags flags) => flags |= FormFlags.BasicSuspendUp;
    public static void RemoveSuspendUp(ref FormFlags flags) => flags &= ~FormFlags.BasicSuspendUp;
    public static void AddSuspendDown(ref FormFlags flags) => flags |= FormFlags.BasicSuspendDown;
    public static void RemoveSuspendDown(ref FormFlags flags) => flags &= ~FormFlags.BasicSuspendDown;
    public static void RemoveSuspends(ref FormFlags flags) => flags &= ~FormFlags.AnySuspends;

    public static void AddGore(ref FormFlags flags) => flags |= FormFlags.BasicGore;
    public static void RemoveGore(ref FormFlags flags) => flags &= ~FormFlags.BasicGore;

    public static void AddKnitThroughNeckLeft(ref FormFlags flags) => flags |= FormFlags.BasicKnitThroughNeckLeft;
    public static void RemoveKnitThroughNeckLeft(ref FormFlags flags) => flags &= ~FormFlags.BasicKnitThroughNeckLeft;
    public static void AddKnitThroughNeckRight(ref FormFlags flags) => flags |= FormFlags.BasicKnitThroughNeckRight;
    public static void RemoveKnitThroughNeckRight(ref FormFlags flags) => flags &= ~FormFlags.BasicKnitThroughNeckRight;
    public static void RemoveKnitThroughNecks(ref FormFlags flags) => flags &= ~FormFlags.AnyKnitThroughNecks;

    public static void AddFadeout(ref FormFlags flags) => flags |= FormFlags.Fadeout;
    public static void RemoveFadeout(ref FormFlags flags) => flags &= ~FormFlags.Fadeout;

    public static void AddBorderStitchLengthFront(ref FormFlags flags) => flags |= FormFlags.BorderStitchLengthFront;
    public static void RemoveBorderStitchLengthFront(ref FormFlags flags) => flags &= ~FormFlags.BorderStitchLengthFront;
    public static void AddBorderStitchLengthRear(ref FormFlags flags) => flags |= FormFlags.BorderStitchLengthRear;
    public static void RemoveBorderStitchLengthRear(ref FormFlags flags) => flags &= ~FormFlags.BorderStitchLengthRear;

    public static ShapeNarrowingLook GetNarrowingLook(FormFlags flags) => (ShapeNarrowingLook)Get(flags, LookShift, LookMask);
    /// <summary>
    /// Returns the new value instead of changing the argument, so the caller must assign it.
    /// </summary>
    public static FormFlags SetNarrowingLook(FormFlags flags, ShapeNarrowingLook value) => Set(flags, LookShift, LookMask, (int)value);

    public static ShapeOverlapWidthNarrowing GetNarrowingOverlapWidth(FormFlags flags) => (ShapeOverlapWidthNarrowing)Get(flags, OverlapWidthShift, OverlapWidthMask);
    public static FormFlags SetNarrowingOverlapWidth(FormFlags flags, ShapeOverlapWidthNarrowing value) => Set(flags, OverlapWidthShift, OverlapWidthMask, (int)value);

    public static ShapeSteppingDirection GetNarrowingSteppingDirection(FormFlags flags) => (ShapeSteppingDirection)Get(flags, SteppingDirectionShift, SteppingDirectionMask);
    public static FormFlags SetNarrowingSteppingDirection(FormFlags flags, ShapeSteppingDirection value) => Set(flags, SteppingDirectionShift, SteppingDirectionMask, (int)value);

    /// <summary>
    /// Reads the same bits as GetNarrowingOverlapWidth with only the enum type differing, so
    /// setting a widening width overwrites any narrowing width.
    /// </summary>
    public static ShapeOverlapWidthWidening GetWideningOverlapWidth(FormFlags flags) => (ShapeOverlapWidthWidening)Get(flags, OverlapWidthShift, OverlapWidthMask);
    public static FormFlags SetWideningOverlapWidth(FormFlags flags, ShapeOverlapWidthWidening value) => Set(flags, OverlapWidthShift, OverlapWidthMask, (int)value);

    public static ShapeSteppingDirection GetWideningSteppingDirection(FormFlags flags) => (ShapeSteppingDirection)Get(flags, SteppingDirectionShift, SteppingDirectionMask);
    public static FormFlags SetWideningSteppingDirection(FormFlags flags, ShapeSteppingDirection value) => Set(flags, SteppingDirectionShift, SteppingDirectionMask, (int)value);

    /// <summary>
    /// The text form of the flags: their number.
    /// </summary>
    public static string ToString(FormFlags flags) => ((int)flags).ToString(CultureInfo.InvariantCulture);

    public static bool TryParse(string text, out FormFlags flags)
    {
        // NumberStyles.Integer allows surrounding white space and a leading sign, and the
        // invariant culture matches ToString, so " 12 " and "-1" both parse.
        bool parsed = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
        // On failure int.TryParse leaves value at 0, so flags gets the zero value while false is
        // returned.
        flags = (FormFlags)value;
        return parsed;
    }

    /// <summary>
    /// Shifts the field down to bit 0 and masks it: flags 0x2800 with shift 11 and mask 0b111 gives
    /// 5.
    /// </summary>
    private static int Get(FormFlags flags, int shift, int mask) => ((int)flags >> shift) & mask;

    private static FormFlags Set(FormFlags flags, int shift, int mask, int value)
    {
        // Clears the field's bits, then ORs in the value cut to the mask, leaving all other bits
        // unchanged. Setting overlap width 5 puts 0x2800 into bits 11 to 13; a value of 9 would be
        // cut to 1.
        return (FormFlags)(((int)flags & ~(mask << shift)) | ((value & mask) << shift));
    }
}
