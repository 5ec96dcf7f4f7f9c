/*
 * Keeps one KeKey16 per position and offers forward run searches. A GetNextRange call starts at
 * startPos, records the first matching index, counts each directly following match, and quits at
 * the first mismatch, returning that index and the count. Matching uses the Key member:
 * data[i].Key for KeKey16 arguments, and a ushort array from
 * NeedleDataBooster.CreateUnflaggedDataAsUshort for Key16 arguments. IsDefault relies on the base
 * occurrences cache, and GetWriteable clones the instance when undo is enabled or the buffer is
 * the default one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State;

/// <summary>The <see cref="INeedleDataFormModuleKeyL1"/> implementation.</summary>
internal sealed class NeedleDataFormModuleKeyL1 : NeedleDataBase<KeKey16>, INeedleDataFormModuleKeyL1, INeedleDataFormModuleKeyL1Rw
{
    #region - - - - - - Constructor(s) - - - - - -

    public NeedleDataFormModuleKeyL1(int count, KeKey16 value, KeKey16 defaultValue) : base(count, value, defaultValue)
    {
    }

    public NeedleDataFormModuleKeyL1(KeKey16[] data, KeKey16 defaultValue, HashSet<KeKey16> newOccurances = null) :
        base(data, defaultValue, newOccurances)
    {
    }

    public static new NeedleDataFormModuleKeyL1 Create(byte[] dataBuffer, CompressionKind compress,
        KeKey16 defaultValue)
    {
        return new NeedleDataFormModuleKeyL1(FromStream(dataBuffer, compress), defaultValue);
    }

    #endregion - - - - - - Constructor(s) - - - - - -

    #region - - - - - - State(s) - - - - - -

    #region - - Kind - -

    internal override NeedleDataKind Kind => NeedleDataKind.FormModuleKeyL1;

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

            // The data array serves as the lock object, held only while the cache is read.
            lock (data)
            {
                // Requires a single cached entry whose Key is defaultValue.Key; every other cache
                // state returns false.
                return occurrences.Count == 1 && occurrences.First().Key == defaultValue.Key;
            }
        }
    }

    #endregion - - Address - -

    #region - - IsEmptyAt - -

    /// <summary>*Thread-Safe*</summary>
    public override bool IsEmptyAt(int position)
    {
        // Emptiness compares the Key member only, never the full KeKey16.
        return this[position].Key == defaultValue.Key;
    }

    #endregion - - IsEmptyAt - -

    #region - - NeedleDataType - -

    public override Type NeedleDataType => typeof(KeKey16);

    #endregion - - NeedleDataType - -

    #endregion - - - - - - State(s) - - - - - -

    #region - - - - - - Method(s) - - - - - -

    #region - - GetWriteable - -

    /// <summary>
    /// *Thread-Safe*
    /// <para>Returns a clone of the type T if the base data is unsuitable (writeable), otherwise returns the instance of the NeedleDataBase.</para>
    /// </summary>
    /// <returns> An instance of the base NeedleDataBase that can be written to. </returns>
    public INeedleDataFormModuleKeyL1Rw GetWriteable()
    {
        if (IsUndoAbility)
        {
            return (INeedleDataFormModuleKeyL1Rw)PhxClone();
        }

        if (IsDefaultBuffer)
        {
            return (INeedleDataFormModuleKeyL1Rw)PhxClone();
        }

        return this;
    }

    #endregion - - GetWriteable - -

    #region - - GetNextRange - -

    /// <summary>
    /// end holds the run length, not an end index: it is 1 from the first hit and grows by one per
    /// further consecutive hit. Example: keys [2,2,8,8,1] searched for 8 from startPos 1 gives (2,
    /// 2); searching for 6 gives (-1, 1).
    /// </summary>
    public override PhxSpan<int> GetNextRange(KeKey16 value, int startPos = 0)
    {
        var start = -1;
        var end = 1;

        var testValue = value.Key;

        for (var i = startPos; i < dataLength; i++)
        {
            if (data[i].Key == testValue)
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
                // Scanning stops once a started run is broken, so any later matches stay
                // unreported until a call with a larger startPos.
                break;
            }
        }

        return new PhxSpan<int>(start, end);
    }
    /// <summary>
    /// This overload takes a Key16 value and compares it with the ushort array that
    /// NeedleDataBooster builds from all of data on each call, not with data[i].Key.
    /// </summary>
    public PhxSpan<int> GetNextRange(Key16 value, int startPos = 0)
    {
        var start = -1;
        var end = 1;
        var testValue = value.Key;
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
                break;
            }
        }

        return new PhxSpan<int>(start, end);
    }

    /// <summary>
    /// Any Key found in the hashed set counts as a match. An empty input never matches and yields
    /// (-1, 1), and repeated keys in the input have no effect.
    /// </summary>
    public override PhxSpan<int> GetNextRange(IEnumerable<KeKey16> value, int startPos = 0)
    {
        var start = -1;
        var end = 1;

        var testValue = new HashSet<ushort>(value.Select(a => a.Key));

        for (var i = startPos; i < dataLength; i++)
        {
            if (testValue.Contains(data[i].Key))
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
    /// This set variant is for Key16 values and reads the same ushort array as the single Key16
    /// overload.
    /// </summary>
    public PhxSpan<int> GetNextRange(IEnumerable<Key16> value, int startPos = 0)
    {
        var start = -1;
        var end = 1;
        var testValue = new HashSet<ushort>(value.Select(a => a.Key));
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
