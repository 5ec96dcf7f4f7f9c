/*
 * Keeps ExpandFlags per needle and checks whether the row still holds only the default flags.
 * Create turns a possibly compressed byte buffer into an array through FromStream. The occurrence
 * set behind IsDefault is built lazily, and GetWriteable picks between this instance and a clone
 * for editing.
 */
using System;
using System.Linq;

using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State {
    internal sealed class NeedleDataExpandFlag : NeedleDataBase<ExpandFlags>, INeedleDataExpandFlagRw, INeedleDataExpandFlag {
        public NeedleDataExpandFlag(int count, ExpandFlags value, ExpandFlags defaultValue) :
            base(count, value, defaultValue) {
        }
        public NeedleDataExpandFlag(ExpandFlags[] data, ExpandFlags defaultValue) :
            base(data, defaultValue) {
        }
        public static NeedleDataExpandFlag Create(byte[] dataBuffer, CompressionKind compress, ExpandFlags defaultValue) {
            return new NeedleDataExpandFlag(FromStream(dataBuffer, compress),defaultValue);
        }
        internal override NeedleDataKind Kind => NeedleDataKind.ExpandFlags;

        public override bool IsDefault {
            get {
                // Builds the occurrence set only when none exists yet.
                if(occurrences is null) UpdateOccurances();
                // Exactly one distinct value must be present, and it must equal the default. Any
                // other count returns false.
                if (occurrences!.Count == 1) 
                    return occurrences!.First().Equals(defaultValue);
                return false;
            }
        }

        public override bool IsEmptyAt(int position) {
            // Empty means the flags at that position are the default flags.
            return this[position] == this.defaultValue;
        }

        public override Type NeedleDataType => typeof(ExpandFlags);

        /// <summary>
        /// Cloning under undo or a default buffer keeps writes from reaching this instance.
        /// </summary>
        public INeedleDataExpandFlagRw GetWriteable() {
            if (IsUndoAbility)
                return (INeedleDataExpandFlagRw) this.PhxClone()!;
            if(IsDefaultBuffer) return (INeedleDataExpandFlagRw) this.PhxClone()!;
            return this;
        }
    }
}
