/*
 * Holds a Key16 color index per needle for the rear bed. Every constructor sets IsNeedleBedRear to
 * true. Instances come from raw arrays or from buffers decoded by FromStream, and one Create
 * overload also records a racking value. IsDefault and IsEmptyAt compare only the Key part of each
 * Key16, and GetWriteable hands out a clone when undo or a default buffer would otherwise be
 * written.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State {
    internal sealed class NeedleDataColorIndexRear : NeedleDataBase<Key16>, INeedleDataColorIndexRearRw, INeedleDataColorIndexRear {
        public NeedleDataColorIndexRear(int count, Key16 value, Key16 defaultValue) : base(count, value, defaultValue) {
            // Set after the base constructor runs, so each instance of this class is marked as the
            // rear bed.
            IsNeedleBedRear= true;
        }

        public NeedleDataColorIndexRear(Key16[] data, Key16 defaultValue, HashSet<Key16>? newOccurances = null) : base(data, defaultValue, newOccurances) {
            IsNeedleBedRear = true;
        }
        public static NeedleDataColorIndexRear Create(byte[] dataBuffer, CompressionKind compress, Key16 defaultValue) {
            return new NeedleDataColorIndexRear(FromStream(dataBuffer, compress),defaultValue);
        }

        public static NeedleDataColorIndexRear Create(byte[] dataBuffer, CompressionKind compress, Key16 defaultValue, sbyte racking) {
            // The object initializer assigns RackingValue after the constructor has finished, so
            // the rear-bed flag and the racking value are both set before the instance is
            // returned.
            return new NeedleDataColorIndexRear(FromStream(dataBuffer, compress),defaultValue) { RackingValue = racking };
        }
        internal override NeedleDataKind Kind => NeedleDataKind.ColorIndexRear;
        public override bool IsDefault {
            get {
                if(occurrences is null) UpdateOccurances();
                // The set may be rebuilt before the lock is taken, and is then read under a lock
                // on data. The result is true only for a single distinct Key that matches the
                // default Key.
                lock (data) return occurrences!.Count == 1 && occurrences!.First().Key == defaultValue.Key;                    
            }
        }

        public override Type NeedleDataType => typeof(Key16);

        public INeedleDataColorIndexRearRw GetWriteable() {
            if (IsUndoAbility) return (INeedleDataColorIndexRearRw) this.PhxClone()!;
            if(IsDefaultBuffer) return (INeedleDataColorIndexRearRw) this.PhxClone()!;
            return this;
        }
        public override bool IsEmptyAt(int position) {
            // An entry is treated as empty if its Key is 0 or equals the out-of-range Key.
            return this[position].Key == outOfRangeValue.Key || this[position].Key == 0;
        }
    }
}
