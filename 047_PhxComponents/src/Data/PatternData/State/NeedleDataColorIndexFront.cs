/*
 * Holds a Key16 color index per needle for the front bed. It can be built from decoded bytes or
 * from an array with an optional precomputed occurrence set. Only the Key part of each Key16 is
 * compared, both in IsDefault and in IsEmptyAt. Writers get either this instance or a clone from
 * GetWriteable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State {
    internal sealed class NeedleDataColorIndexFront : NeedleDataBase<Key16>, INeedleDataColorIndexFrontRw, INeedleDataColorIndexFront {
        public NeedleDataColorIndexFront(int count, Key16 value, Key16 defaultValue) : base(count, value, defaultValue) {
        }

        /// <summary>
        /// When newOccurances is supplied, it is passed to the base together with the data, so the
        /// set need not be rebuilt from the array.
        /// </summary>
        public NeedleDataColorIndexFront(Key16[] data, Key16 defaultValue, HashSet<Key16>? newOccurances = null) : base(data, defaultValue, newOccurances) {
            
        }

        public static NeedleDataColorIndexFront Create(byte[] dataBuffer, CompressionKind compress, Key16 defaultValue) {
            return new NeedleDataColorIndexFront(FromStream(dataBuffer, compress),defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.ColorIndexFront;
        public override bool IsDefault {
            get {
                if(occurrences is null) UpdateOccurances();
                // The occurrence set is built outside the lock and then read while holding a lock
                // on the data array. Only the Key fields are compared, so two Key16 values with
                // the same Key count as the default.
                lock (data) return occurrences!.Count == 1 && occurrences!.First().Key == defaultValue.Key;                    
            }
        }

        public override Type NeedleDataType => typeof(Key16);

        public INeedleDataColorIndexFrontRw GetWriteable() {
            if (IsUndoAbility) return (INeedleDataColorIndexFrontRw) this.PhxClone()!;
            if(IsDefaultBuffer) return (INeedleDataColorIndexFrontRw) this.PhxClone()!;
            return this;
        }

        public override bool IsEmptyAt(int position) {
            // A position is empty when its Key equals the out-of-range Key or is 0. For example,
            // Key 0 is empty even if the default Key is something else.
            return this[position].Key == outOfRangeValue.Key || this[position].Key == 0;
        }
    }
}
