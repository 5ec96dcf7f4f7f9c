/*
 * Stores one KeKey16 per position and adds run searches over that buffer. Each GetNextRange
 * overload scans forward from startPos to the first position whose key matches, continues while
 * the following positions match, and stops at the first mismatch. It returns the run's start index
 * and its element count. The KeKey16 overloads compare data[i].Key directly, while the Key16
 * overloads compare against a ushort array that NeedleDataBooster builds from the whole buffer.
 * IsDefault and IsEmptyAt compare Key values with defaultValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State;

/// <summary>The <see cref="INeedleDataFormModuleKey"/> implementation.</summary>
internal sealed class NeedleDataFormModuleKey : NeedleDataBase<KeKey16>, INeedleDataFormModuleKey, INeedleDataFormModuleKeyRw
{
    #region - - - - - - Constructor(s) - - - - - -

    public NeedleDataFormModuleKey(int count, KeKey16 value, KeKey16 defaultValue) : base(count, value, defaultValue)
    {
    }

    public NeedleDataFormModuleKey(KeKey16[] data, KeKey16 defaultValue, HashSet<KeKey16> newOccurances = null) : base(
        data, defaultValue, newOccurances)
    {
    }

    public static new NeedleDataFormModuleKey Create(byte[] dataBuffer, CompressionKind compress, KeKey16 defaultValue)
    {
        return new NeedleDataFormModuleKey(FromStream(dataBuffer, compress), defaultValue);
    }

    #endregion - - - - - - Constructor(s) - - - - - -

    #region - - - - - - State(s) - - - - - -

    #region - - Kind - -

    internal override NeedleDataKind Kind => NeedleDataKind.FormModuleKey;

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

            // The lock covers only the cache read; the rebuild above runs outside it.
            lock (data)
            {
                // Default only when the cache has exactly one entry and its Key equals
                // defaultValue.Key.
                return occurrences.Count == 1 && occurrences.First().Key == defaultValue.Key;
            }
        }
    }

    #endregion - - Address - -

    #region - - IsEmptyAt - -

    /// <summary>*Thread-Safe*</summary>
    public override bool IsEmptyAt(int position)
    {
        // Only the Key member is compared, so a value that differs from defaultValue in other
        // members still counts as empty.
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
    public INeedleDataFormModuleKeyRw GetWriteable()
    {
        if (IsUndoAbility)
        {
            return (INeedleDataFormModuleKeyRw)PhxClone();
        }

        if (IsDefaultBuffer)
        {
            return (INeedleDataFormModuleKeyRw)PhxClone();
        }

        return this;
    }

    #endregion - - GetWriteable - -

    #region - - GetNextRange - -

    /// <summary>
    /// start = -1 means no match yet. end starts at 1 because the first match is counted when start
    /// is set, and each later match in the run adds one. Example: keys [5,7,7,7,2], value key 7,
    /// startPos 0 gives start 1 and end 1+2 = 3, so the result is (1, 3). With no match, or with
    /// startPos at or past dataLength, the result is (-1, 1).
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
                // The first mismatch after a run ends the scan, so only the first run at or after
                // startPos is reported, even if later positions match again.
                break;
            }
        }

        return new PhxSpan<int>(start, end);
    }
    /// <summary>
    /// This is the same scan for a Key16 value. The comparison reads
    /// NeedleDataBooster.CreateUnflaggedDataAsUshort(data), which is built for the whole buffer on
    /// every call regardless of startPos.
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
    /// A position matches when its Key is anywhere in the set. Duplicates in the input collapse,
    /// and an empty collection matches nothing, which gives (-1, 1). Example: keys [3,4,9,4], set
    /// {4,9}, startPos 0 gives (1, 3).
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
    /// This is the set scan for Key16 values, run against the ushort array produced by
    /// NeedleDataBooster instead of data[i].Key.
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
