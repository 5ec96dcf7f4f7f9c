/*
 * Keeps one byte flag per needle that marks changed positions. The default value passed in is used
 * for empty checks and for IsDefault. Create decodes a possibly compressed buffer through
 * FromStream before construction. GetWriteable returns either this instance or a clone, depending
 * on the undo and default-buffer state.
 */
using System;
using System.Linq;

using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State {
    internal sealed class NeedleDataChangedFlag : NeedleDataBase<byte>, INeedleDataChangedFlagRw, INeedleDataChangedFlag {
        public NeedleDataChangedFlag(int count, byte value, byte defaultValue) : base(count, value, defaultValue) {

        }

        public NeedleDataChangedFlag(byte[] data, byte defaultValue) : base(data, defaultValue) {

        }

        public static NeedleDataChangedFlag Create(byte[] dataBuffer, CompressionKind compress, byte defaultValue) {
            return new NeedleDataChangedFlag(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.ChangedFlag;

        public override bool IsDefault {
            get {
                // Lazily rebuilds the occurrence set. Example: flags {0,0} with default 0 give
                // true, while {0,1} give false because the set has two entries.
                if (occurrences == null) this.UpdateOccurances();
                return occurrences!.Count == 1 && occurrences!.First().Equals(defaultValue);
            }
        }

        /// <summary>
        /// A position counts as empty when its flag equals the default.
        /// </summary>
        public override bool IsEmptyAt(int position) {
            return this[position] == this.defaultValue;
        }

        public override Type NeedleDataType => typeof(byte);

        /// <summary>
        /// Cloning while undo is enabled or IsDefaultBuffer is set keeps edits away from this
        /// instance.
        /// </summary>
        public INeedleDataChangedFlagRw GetWriteable() {
            if (IsUndoAbility)
                return (INeedleDataChangedFlagRw) this.PhxClone()!;
            if(IsDefaultBuffer) return (INeedleDataChangedFlagRw) this.PhxClone()!;
            return this;
        }
    }
}
