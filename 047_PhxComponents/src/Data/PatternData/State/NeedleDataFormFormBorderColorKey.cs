/*
 * Holds a Key16 border color key per needle for forms and exposes it through the border color key
 * interfaces. It can be built from a count, from an array with an optional precomputed occurrence
 * set, or from bytes decoded by FromStream. Only Key fields are compared, and GetWriteable returns
 * a clone while undo is enabled or the default buffer is in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State {
    internal sealed class NeedleDataFormFormBorderColorKey : NeedleDataBase<Key16>, INeedleDataFormBorderColorKeyRw, INeedleDataFormBorderColorKey {
        public NeedleDataFormFormBorderColorKey(int count, Key16 value, Key16 defaultValue) : base(count, value, defaultValue) {
        }

        /// <summary>
        /// A supplied newOccurances set is handed to the base, so construction can skip rebuilding
        /// it from the array.
        /// </summary>
        public NeedleDataFormFormBorderColorKey(Key16[] data, Key16 defaultValue, HashSet<Key16>? newOccurances = null) : base(data, defaultValue, newOccurances) {
            
        }
        
        public static NeedleDataFormFormBorderColorKey Create(byte[] dataBuffer, CompressionKind compress, Key16 defaultValue) {
            return new NeedleDataFormFormBorderColorKey(FromStream(dataBuffer, compress),defaultValue);
        }
        internal override NeedleDataKind Kind => NeedleDataKind.FormBorderColorKey;

        public override bool IsDefault {
            get {
                if(occurrences is null) UpdateOccurances();
                // The set is built outside the lock and read under a lock on the data array. The
                // result is true only for a single Key equal to the default Key.
                lock (data) return occurrences!.Count == 1 && occurrences!.First().Key == defaultValue.Key;                    
            }
        }

        public override Type NeedleDataType => typeof(Key16);

        /// <summary>
        /// In the undo and default-buffer cases, the caller gets a separate clone to write to.
        /// </summary>
        public INeedleDataFormBorderColorKeyRw GetWriteable() {
            if (IsUndoAbility) return (INeedleDataFormBorderColorKeyRw) this.PhxClone()!;
            if(IsDefaultBuffer) return (INeedleDataFormBorderColorKeyRw) this.PhxClone()!;
            return this;
        }

        public override bool IsEmptyAt(int position) {
            // Key 0 and the out-of-range Key both count as empty. For example, with an
            // out-of-range Key of 5, entries with Key 0 or Key 5 are empty.
            return this[position].Key == outOfRangeValue.Key || this[position].Key == 0;
        }
    }
}
