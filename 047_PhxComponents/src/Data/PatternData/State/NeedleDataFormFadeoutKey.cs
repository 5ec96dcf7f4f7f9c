/*
 * Holds a Key16 fadeout key per needle for forms. It is built from a count or from a decoded
 * array. Only Key fields take part in IsDefault and IsEmptyAt, and GetWriteable returns a clone
 * while undo is enabled or the default buffer is in use.
 */
using System;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State {
    internal sealed class NeedleDataFormFadeoutKey : NeedleDataBase<Key16>, INeedleDataFormFadeoutKeyRw, INeedleDataFormFadeoutKey {
        public NeedleDataFormFadeoutKey(int count, Key16 value, Key16 defaultValue) : base(count, value, defaultValue) {
        }

        public NeedleDataFormFadeoutKey(Key16[] data, Key16 defaultValue) : base(data, defaultValue) {
            
        }
        public static NeedleDataFormFadeoutKey Create(byte[] dataBuffer, CompressionKind compress, Key16 defaultValue) {
            return new NeedleDataFormFadeoutKey(FromStream(dataBuffer, compress),defaultValue);
        }
        
        internal override NeedleDataKind Kind => NeedleDataKind.FormFadeoutKey;

        public override bool IsDefault {
            get {
                if(occurrences is null) UpdateOccurances();
                // The lazily built set is read under a lock on data. It is true only when the sole
                // Key equals the default Key.
                lock (data) return occurrences!.Count == 1 && occurrences!.First().Key == defaultValue.Key;                    
            }
        }

        public override bool IsEmptyAt(int position) {
            // Unlike the color index classes, Key 0 is not treated as empty on its own; only a
            // match with the default Key is.
            return this[position].Key == this.defaultValue.Key;
        }

        public override Type NeedleDataType => typeof(Key16);

        /// <summary>
        /// Writers receive a clone in the undo and default-buffer cases, and this instance
        /// otherwise.
        /// </summary>
        public INeedleDataFormFadeoutKeyRw GetWriteable() {
            if (IsUndoAbility) return (INeedleDataFormFadeoutKeyRw) this.PhxClone()!;
            if(IsDefaultBuffer) return (INeedleDataFormFadeoutKeyRw) this.PhxClone()!;
            return this;
        }
    }
}
