/*
 * Stores one FormPieceSeparationFlags value per position. Defaultness and emptiness compare whole
 * values with defaultValue, and IsDefault uses the base occurrences cache, rebuilding it first
 * when it is null. GetWriteable returns a clone when undo is enabled or the buffer is the default
 * one, and otherwise this instance.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State;

/// <summary>The <see cref="INeedleDataFormPieceSeparation"/> implementation.</summary>
internal sealed class NeedleDataFormPieceSeparation : NeedleDataBase<FormPieceSeparationFlags>,
    INeedleDataFormPieceSeparation, INeedleDataFormPieceSeparationRw
{
    #region - - - - - - Constructor(s) - - - - - -

    public NeedleDataFormPieceSeparation(int count, FormPieceSeparationFlags value, FormPieceSeparationFlags defaultValue)
        : base(count, value, defaultValue)
    {
    }

    public NeedleDataFormPieceSeparation(FormPieceSeparationFlags[] data, FormPieceSeparationFlags defaultValue) : base(
        data, defaultValue)
    {
    }

    public static new NeedleDataFormPieceSeparation Create(byte[] dataBuffer, CompressionKind compress,
        FormPieceSeparationFlags defaultValue)
    {
        // FromStream decodes the buffer according to compress, and the resulting array becomes the
        // instance's data.
        return new NeedleDataFormPieceSeparation(FromStream(dataBuffer, compress), defaultValue);
    }

    #endregion - - - - - - Constructor(s) - - - - - -

    #region - - - - - - State(s) - - - - - -

    #region - - Kind - -

    internal override NeedleDataKind Kind => NeedleDataKind.FormPieceSeparation;

    #endregion - - Kind - -

    #region - - IsDefault - -

    /// <summary>*Thread-Safe*</summary>
    public override bool IsDefault
    {
        get
        {
            if (occurrences == null)
            {
                UpdateOccurances();
            }

            // The null-conditional read means a cache that is still null yields false, because a
            // null count is never equal to 1.
            if (occurrences?.Count == 1)
            {
                // With one cached entry, defaultness is whether that whole value equals
                // defaultValue; no lock is taken here.
                return occurrences.First().Equals(defaultValue);
            }

            return false;
        }
    }

    #endregion - - IsDefault - -

    #region - - IsEmptyAt - -

    /// <summary>*Thread-Safe*</summary>
    public override bool IsEmptyAt(int position)
    {
        // Empty when the full flags value equals defaultValue.
        return this[position] == defaultValue;
    }

    #endregion - - IsEmptyAt - -

    #region - - NeedleDataType - -

    public override Type NeedleDataType => typeof(FormPieceSeparationFlags);

    #endregion - - NeedleDataType - -

    #endregion - - - - - - State(s) - - - - - -

    #region - - - - - - Method(s) - - - - - -

    #region - - GetWriteable - -

    /// <summary>
    /// *Thread-Safe*
    /// <para>Returns a clone of the type T if the base data is unsuitable (writeable), otherwise returns the instance of the NeedleDataBase.</para>
    /// </summary>
    /// <returns> An instance of the base NeedleDataBase that can be written to. </returns>
    public INeedleDataFormPieceSeparationRw GetWriteable()
    {
        // Undo-enabled and default-buffer instances both return a PhxClone cast to the writeable
        // interface, so edits never touch them.
        if (IsUndoAbility)
        {
            return (INeedleDataFormPieceSeparationRw)PhxClone();
        }

        if (IsDefaultBuffer)
        {
            return (INeedleDataFormPieceSeparationRw)PhxClone();
        }

        return this;
    }

    #endregion - - GetWriteable - -

    #endregion - - - - - - Method(s) - - - - - -
}
