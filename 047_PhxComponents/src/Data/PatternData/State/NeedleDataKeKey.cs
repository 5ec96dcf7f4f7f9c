/*
 * Stores one KeKey16 per needle on top of NeedleDataBase and adds searches for runs of matching
 * entries. Instances come from either constructor or from Create, which decodes a byte buffer with
 * FromStream. IsDefault, IsEmptyAt and the KeKey16 searches compare only the Key member. The Key16
 * overloads instead compare against an array that NeedleDataBooster derives from the buffer.
 * Writers get a buffer through GetWriteable, which returns a copy when IsUndoAbility or
 * IsDefaultBuffer is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    internal sealed class NeedleDataKeKey : NeedleDataBase<KeKey16>, INeedleDataKeKey, INeedleDataKeKeyRw
    {
        public NeedleDataKeKey(int count, KeKey16 value, KeKey16 defaultValue)
            : base(count, value, defaultValue)
        {
        }

        public NeedleDataKeKey(KeKey16[] data, KeKey16 defaultValue, HashSet<KeKey16>? newOccurances = null)
            : base(data, defaultValue, newOccurances)
        {
        }

        public static NeedleDataKeKey Create(byte[] dataBuffer, CompressionKind compress, KeKey16 defaultValue)
        {
            // FromStream turns dataBuffer into the KeKey16 array according to compress, and the
            // result goes through the array constructor with no precomputed occurrence set.
            return new NeedleDataKeKey(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.KeKey;

        public override bool IsDefault
        {
            get
            {
                // The occurrence set is built lazily on first use, and UpdateOccurances runs
                // before the lock below is taken.
                if (this.occurrences == null)
                {
                    this.UpdateOccurances();
                }

                lock (this.data)
                {
                    // True only when exactly one distinct value occurs and its Key equals
                    // defaultValue's Key, so other members of KeKey16 are ignored. An empty set
                    // gives false, and the lock is held on the data array.
                    return this.occurrences.Count == 1 && this.occurrences.First().Key == defaultValue.Key;
                }
            }
        }

        public override bool IsEmptyAt(int position)
        {
            return this[position].Key == defaultValue.Key;
        }

        public override Type NeedleDataType => typeof(KeKey16);

        public INeedleDataKeKeyRw GetWriteable()
        {
            // A copy is returned for undo-capable instances and for the default buffer, so the
            // original stays unchanged; in every other case the caller writes straight into this
            // instance.
            if (this.IsUndoAbility)
            {
                return (INeedleDataKeKeyRw)this.PhxClone();
            }

            if (this.IsDefaultBuffer)
            {
                return (INeedleDataKeKeyRw)this.PhxClone();
            }

            return this;
        }

        // Ermittle den Bereich in dem 'value' im NadelDatenbuffer steht.
        public override Phx.Components.Data.PhxSpan<int> GetNextRange(KeKey16 value, int startPos = 0)
        {
            // cnt starts at 1, so a miss returns (-1, 1); callers must test the position, not the
            // count.
            int pos = -1, cnt = 1;
            var comp = value.Key;
            // Finds the first run of adjacent entries from startPos whose Key equals value.Key and
            // stops at the first mismatch after it. For example, keys [5,7,7,7,3,7] with value 7
            // give (1, 3); the 7 at index 5 needs a later call with startPos 4.
            for (int i = startPos; i < this.dataLength; i++)
            {
                if (this.data[i].Key == comp)
                {
                    if (pos == -1)
                    {
                        pos = i;
                    }
                    else
                    {
                        cnt++;
                    }
                }
                else if (pos >= 0)
                {
                    break;
                }
            }

            return new Phx.Components.Data.PhxSpan<int>(pos, cnt);
        }

        public Phx.Components.Data.PhxSpan<int> GetNextRange(Phx.Components.Data.Key16 value, int startPos = 0)
        {
            int pos = -1, cnt = 1;
            var comp = value.Key;
            // Compares against the array that NeedleDataBooster.CreateUnflaggedDataAsUshort builds
            // from the whole buffer, not against data[i].Key. That array is rebuilt on every call.
            var compr = NeedleDataBooster.CreateUnflaggedDataAsUshort(this.data);
            for (int i = startPos; i < this.dataLength; i++)
            {
                if (compr[i] == comp)
                {
                    if (pos == -1)
                    {
                        pos = i;
                    }
                    else
                    {
                        cnt++;
                    }
                }
                else if (pos >= 0)
                {
                    break;
                }
            }

            return new Phx.Components.Data.PhxSpan<int>(pos, cnt);
        }

        public override Phx.Components.Data.PhxSpan<int> GetNextRange(IEnumerable<KeKey16> value, int startPos = 0)
        {
            int pos = -1, cnt = 1;
            // Duplicate keys in value collapse in the set, and an empty value matches nothing,
            // giving (-1, 1). A run may mix any wanted keys: wanted {2,4} over [1,2,4,2,5] gives
            // (1, 3).
            var comp = new HashSet<ushort>(value.Select(a => a.Key));
            for (int i = startPos; i < this.dataLength; i++)
            {
                if (comp.Contains(this.data[i].Key))
                {
                    if (pos == -1)
                    {
                        pos = i;
                    }
                    else
                    {
                        cnt++;
                    }
                }
                else if (pos >= 0)
                {
                    break;
                }
            }

            return new Phx.Components.Data.PhxSpan<int>(pos, cnt);
        }

        public Phx.Components.Data.PhxSpan<int> GetNextRange(IEnumerable<Phx.Components.Data.Key16> value, int startPos = 0)
        {
            int pos = -1, cnt = 1;
            var comp = new HashSet<ushort>(value.Select(a => a.Key));

            // Runs the same set search over the converted array that the single Key16 overload
            // uses.
            var compr = NeedleDataBooster.CreateUnflaggedDataAsUshort(this.data);
            for (int i = startPos; i < this.dataLength; i++)
            {
                if (comp.Contains(compr[i]))
                {
                    if (pos == -1)
                    {
                        pos = i;
                    }
                    else
                    {
                        cnt++;
                    }
                }
                else if (pos >= 0)
                {
                    break;
                }
            }

            return new Phx.Components.Data.PhxSpan<int>(pos, cnt);
        }

        public Phx.Components.Data.Key16[] GetUnflaggedData()
        {
            return NeedleDataBooster.CreateUnflaggedDataAsKey16(this.data);
        }
    }
}
