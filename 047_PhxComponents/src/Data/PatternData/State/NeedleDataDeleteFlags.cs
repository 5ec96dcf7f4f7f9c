/*
 * Keeps DeleteFlags per needle and reports when every position still holds the default flags.
 * Buffers are decoded by FromStream in Create, and the occurrence set used by IsDefault is built
 * on demand. GetWriteable returns a clone while undo is enabled or IsDefaultBuffer is set;
 * otherwise it returns this instance.
 */
using System;
using System.Linq;

using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State {
    internal sealed class NeedleDataDeleteFlags : NeedleDataBase<DeleteFlags>, INeedleDataDeleteFlagsRw, INeedleDataDeleteFlags {
        public NeedleDataDeleteFlags(int count, DeleteFlags value, DeleteFlags defaultValue) :
            base(count, value, defaultValue) {
        }
        public NeedleDataDeleteFlags(DeleteFlags[] data, DeleteFlags defaultValue) : base(data, defaultValue) {
        }
        public static NeedleDataDeleteFlags Create(byte[] dataBuffer, CompressionKind compress, DeleteFlags defaultValue) {
            return new NeedleDataDeleteFlags(FromStream(dataBuffer, compress),defaultValue);
        }
        internal override NeedleDataKind Kind => NeedleDataKind.DeleteFlags;

        public override bool IsDefault {
            get {
                // If no occurrence set exists yet, one is built from the data first.
                if(occurrences is null) UpdateOccurances();
                // With more than one distinct value, or none, the row cannot be all default, so
                // the result is false. Example: a single entry equal to the default gives true.
                if (occurrences!.Count == 1) 
                    return occurrences!.First().Equals(defaultValue);
                return false;
            }
        }

        public override bool IsEmptyAt(int position) {
            // Empty means the flags at that position equal the default flags.
            return this[position] == this.defaultValue;
        }

        public override Type NeedleDataType => typeof(DeleteFlags);

        /// <summary>
        /// Returning a clone in these two cases keeps caller edits off this instance.
        /// </summary>
        public INeedleDataDeleteFlagsRw GetWriteable() {
            if (IsUndoAbility)
                return (INeedleDataDeleteFlagsRw) this.PhxClone()!;
            if(IsDefaultBuffer) return (INeedleDataDeleteFlagsRw) this.PhxClone()!;
            return this;
        }
    }
}
