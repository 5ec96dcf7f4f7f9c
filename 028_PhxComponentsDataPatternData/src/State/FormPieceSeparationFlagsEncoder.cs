namespace Phx.Components.Data.PatternData.State;

using System;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Extensions for encoding <see cref="FormPieceSeparationFlags"/>.
/// </summary>
public static class FormPieceSeparationFlagsEncoder
{
    /// <summary>
    /// Return MULTI PIECE separation number.
    /// </summary>
    /// <param name="flags">Flags with value.</param>
    /// <returns>Number 0..7.</returns>
    public static byte GetMultiPieceSeparationNumber(
        this FormPieceSeparationFlags flags)
    {
        // The multi-piece number lives in bits 0 to 2, for example 0b0010_1011 gives 3.
        return (byte)((byte)flags & 0b111);
    }

    /// <summary>
    /// Return KW FORM PIECE separation number.
    /// </summary>
    /// <param name="flags">Flags with value.</param>
    /// <returns>Number 0..31.</returns>
    public static byte GetKwFormPieceSeparationNumber(
        this FormPieceSeparationFlags flags)
    {
        // The form-piece number lives in bits 3 to 7, for example 0b0010_1011 gives 5.
        return (byte)(((byte)flags & 0b1111_1000) >> 3);
    }

    /// <summary>
    /// Add number to <see cref="FormPieceSeparationFlags"/>.
    /// </summary>
    /// <param name="flags">Ref</param>
    /// <param name="number">MULTI separation number 0..7</param>
    public static void AddMultiPieceSeparationNumber(
        this ref FormPieceSeparationFlags flags,
        byte number)
    {
        // Clears the old multi-piece number but keeps the form-piece bits. A number above 7 would
        // spill into those bits.
        flags &= FormPieceSeparationFlags.AnyKwPieceSeparations;
        flags |= (FormPieceSeparationFlags)number;
    }

    /// <summary>
    /// Add KW-FORM PIECE number to <see cref="FormPieceSeparationFlags"/>.
    /// </summary>
    /// <param name="flags">Ref</param>
    /// <param name="number">Number 0..31</param>
    public static void AddKwFormPieceSeparationNumber(
        this ref FormPieceSeparationFlags flags,
        byte number)
    {
        // Clears the old form-piece number but keeps the multi-piece bits. Shifting a number above
        // 31 puts bits beyond the low byte.
        flags &= FormPieceSeparationFlags.AnyMultiPieceSeparations;
        flags |= (FormPieceSeparationFlags)(number << 3);
    }
}
