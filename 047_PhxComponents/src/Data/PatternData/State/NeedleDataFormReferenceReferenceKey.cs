/*
 * Holds one FKey32 per position. IsDefault rebuilds the base occurrences cache when it is null,
 * then reports true only when that cache has a single entry whose Key equals defaultValue.Key.
 * IsEmptyAt applies the same Key comparison to one position. GetWriteable returns a clone when
 * undo is enabled or the buffer is the default one, and otherwise this instance.
 */
using System;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State;

/// <summary>The <see cref="INeedleDataFormReferenceKey"/> implementation.</summary>
internal sealed class NeedleDataFormReferenceReferenceKey : NeedleDataBase<FKey32>, INeedleDataFormReferenceKey, INeedleDataFormReferenceKeyRw
{
    #region - - - - - - Constructor(s) - - - - - -

    public NeedleDataFormReferenceReferenceKey(int count, FKey32 value, FKey32 defaultValue) : base(count, value,
        defaultValue)
    {
    }

    public NeedleDataFormReferenceReferenceKey(FKey32[] data, FKey32 defaultValue) : base(data, defaultValue)
    {
    }

    public static new NeedleDataFormReferenceReferenceKey Create(byte[] dataBuffer, CompressionKind compress,
        FKey32 defaultValue)
    {
        return new NeedleDataFormReferenceReferenceKey(FromStream(dataBuffer, compress), defaultValue);
    }

    #endregion - - - - - - Constructor(s) - - - - - -

    #region - - - - - - State(s) - - - - - -

    #region - - Kind - -

    internal override NeedleDataKind Kind => NeedleDataKind.FormReferenceKey;

    #endregion - - Kind - -

    #region - - Address - -

    /// <summary>*Thread-Safe*</summary>
    public override bool IsDefault
    {
        get
        {
            if (occurrences == null)
            {
                UpdateOccurances();
            }

            // The lock on data spans only the cache check; UpdateOccurances above runs before it
            // is taken.
            lock (data)
            {
                // Other members of FKey32 are ignored, so only the Key values decide.
                return occurrences.Count == 1 && occurrences.First().Key == defaultValue.Key;
            }
        }
    }

    #endregion - - Address - -

    #region - - IsEmptyAt - -

    /// <summary>*Thread-Safe*</summary>
    public override bool IsEmptyAt(int position)
    {
        // Only the Key member is compared with defaultValue.
        return this[position].Key == defaultValue.Key;
    }

    #endregion - - IsEmptyAt - -

    #region - - NeedleDataType - -

    public override Type NeedleDataType => typeof(FKey32);

    #endregion - - NeedleDataType - -

    #endregion - - - - - - State(s) - - - - - -

    #region - - - - - - Method(s) - - - - - -

    #region - - GetWriteable - -

    /// <summary>
    /// *Thread-Safe*
    /// <para>Returns a clone of the type T if the base data is unsuitable (writeable), otherwise returns the instance of the NeedleDataBase.</para>
    /// </summary>
    /// <returns> An instance of the base NeedleDataBase that can be written to. </returns>
    public INeedleDataFormReferenceKeyRw GetWriteable()
    {
        // Both guarded cases return a PhxClone, and the cast throws if that clone does not
        // implement INeedleDataFormReferenceKeyRw.
        if (IsUndoAbility)
        {
            return (INeedleDataFormReferenceKeyRw)PhxClone();
        }

        if (IsDefaultBuffer)
        {
            return (INeedleDataFormReferenceKeyRw)PhxClone();
        }

        return this;
    }

    #endregion - - GetWriteable - -

    #endregion - - - - - - Method(s) - - - - - -
}
