/*
 * Stores one JKey16 per position and adds forward run searches. GetNextRange compares ushort keys
 * taken through UnFlaggedKey on the search side against a ushort array that NeedleDataBooster
 * builds from the buffer. It returns the first matching index at or after startPos and the number
 * of consecutive matches there. IsDefault and IsEmptyAt instead compare the plain Key member with
 * defaultValue, and GetWriteable clones the instance when undo is enabled or the buffer is the
 * default one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State;

/// <summary>The <see cref="INeedleDataJacquardKey"/> implementation.</summary>
internal sealed class NeedleDataJacquardKey : NeedleDataBase<JKey16>, INeedleDataJacquardKey, INeedleDataJacquardKeyRw
{
    #region - - - - - - Constructor(s) - - - - - -

    public NeedleDataJacquardKey(int count, JKey16 value, JKey16 defaultValue) : base(count, value, defaultValue)
    {
    }

    public NeedleDataJacquardKey(JKey16[] data, JKey16 defaultValue, HashSet<JKey16> newOccurances = null) : base(data,
        defaultValue, newOccurances)
    {
    }

    public static new NeedleDataJacquardKey Create(byte[] dataBuffer, CompressionKind compress, JKey16 defaultValue)
    {
        return new NeedleDataJacquardKey(FromStream(dataBuffer, compress), defaultValue);
    }

    #endregion - - - - - - Constructor(s) - - - - - -

    #region - - - - - - State(s) - - - - - -

    #region - - Kind - -

    internal override NeedleDataKind Kind => NeedleDataKind.JacquardKey;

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

            lock (data)
            {
                // Exactly one cached entry whose Key equals defaultValue.Key makes the buffer
                // default.
                return occurrences.Count == 1 && occurrences.First().Key == defaultValue.Key;
            }
        }
    }

    #endregion - - Address - -

    #region - - IsEmptyAt - -

    /// <summary>*Thread-Safe*</summary>
    public override bool IsEmptyAt(int position)
    {
        // This check uses Key, not UnFlaggedKey, so it differs from the comparison made in
        // GetNextRange.
        return this[position].Key == defaultValue.Key;
    }

    #endregion - - IsEmptyAt - -

    #region - - NeedleDataType - -

    public override Type NeedleDataType => typeof(JKey16);

    #endregion - - NeedleDataType - -

    #endregion - - - - - - State(s) - - - - - -

    #region - - - - - - Method(s) - - - - - -

    #region - - GetWriteable - -

    /// <summary>
    /// *Thread-Safe*
    /// <para>Returns a clone of the type T if the base data is unsuitable (writeable), otherwise returns the instance of the NeedleDataBase.</para>
    /// </summary>
    /// <returns> An instance of the base NeedleDataBase that can be written to. </returns>
    public INeedleDataJacquardKeyRw GetWriteable()
    {
        if (IsUndoAbility)
        {
            return (INeedleDataJacquardKeyRw)PhxClone();
        }

        if (IsDefaultBuffer)
        {
            return (INeedleDataJacquardKeyRw)PhxClone();
        }

        return this;
    }

    #endregion - - GetWriteable - -

    #region - - GetNextRange - -

    public override PhxSpan<int> GetNextRange(JKey16 value, int startPos = 0)
    {
        var start = -1;
        var end = 1;

        // The searched value is taken as value.UnFlaggedKey.Key, while positions are read from the
        // ushort array below rather than from data[i].Key.
        var testValue = value.UnFlaggedKey.Key;
        // This array is created for the whole buffer on every call, even when startPos skips most
        // of it.
        var flatData = NeedleDataBooster.CreateUnflaggedDataAsUshort(data);

        for (var i = startPos; i < dataLength; i++)
        {
            if (flatData[i] == testValue)
            {
                if (start == -1)
                {
                    start = i;
                }
                else
                {
                    end++;
                }
            }
            else if (start >= 0)
            {
                // The first mismatch after a run ends the search. Example: flattened [1,4,4,0]
                // searched for 4 gives (1, 2); a value that never occurs gives (-1, 1).
                break;
            }
        }

        return new PhxSpan<int>(start, end);
    }

    public override PhxSpan<int> GetNextRange(IEnumerable<JKey16> value, int startPos = 0)
    {
        var start = -1;
        var end = 1;

        // Each input value is reduced through UnFlaggedKey.Key into a set, so repeated values
        // collapse and an empty input produces (-1, 1).
        var testValue = new HashSet<ushort>(value.Select(a => a.UnFlaggedKey.Key));
        var flatData = NeedleDataBooster.CreateUnflaggedDataAsUshort(data);

        for (var i = startPos; i < dataLength; i++)
        {
            if (testValue.Contains(flatData[i]))
            {
                if (start == -1)
                {
                    start = i;
                }
                else
                {
                    end++;
                }
            }
            else if (start >= 0)
            {
                break;
            }
        }

        return new PhxSpan<int>(start, end);
    }

    /// <summary>
    /// *Thread-Safe* reads the current raw data and creates a new key16 list without flags. Not directly attached to this inctance!
    /// </summary>
    public Key16[] GetUnflaggedData() => NeedleDataBooster.CreateUnflaggedDataAsKey16(data);

    #endregion - - GetNextRange - -

    #endregion - - - - - - Method(s) - - - - - -
}
