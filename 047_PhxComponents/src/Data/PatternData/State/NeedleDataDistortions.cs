/*
 * Keeps a uint distortion value per needle. Instances come from a count and a fill value, or from
 * an array decoded by FromStream. IsDefault builds the occurrence set when it is missing and
 * reports whether only the default remains. GetWriteable returns either this instance or a clone.
 */
using System;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State {
    internal sealed class NeedleDataDistortions : NeedleDataBase<uint>, INeedleDataDistortionsRw, INeedleDataDistortions {
        public NeedleDataDistortions(int count, uint value, uint defaultValue) : base(count, value, defaultValue) {
        }

        public NeedleDataDistortions(uint[] data, uint defaultValue) : base(data, defaultValue) {
        }

        public static NeedleDataDistortions Create(byte[] dataBuffer, CompressionKind compress, uint defaultValue) {
            return new NeedleDataDistortions(FromStream(dataBuffer, compress), defaultValue);
        }
        internal override NeedleDataKind Kind => NeedleDataKind.Distortions;

        public override bool IsDefault {
            get {
                if (occurrences == null) this.UpdateOccurances();
                // The null-conditional check gives false if the set is still null after the
                // rebuild attempt, and false for any count other than 1.
                if (occurrences?.Count == 1)
                    return occurrences!.First().Equals(defaultValue);
                return false;
            }
        }

        public override bool IsEmptyAt(int position) {
            // A position is empty when its uint equals the default. Example: default 0 makes every
            // 0 entry empty.
            return this[position] == this.defaultValue;
        }

        public override Type NeedleDataType => typeof(uint);

        /// <summary>
        /// A clone is returned under undo or while IsDefaultBuffer is set, so the current instance
        /// stays unchanged.
        /// </summary>
        public INeedleDataDistortionsRw GetWriteable() {
            if (IsUndoAbility)
                return (INeedleDataDistortionsRw) this.PhxClone()!;
            if(IsDefaultBuffer) return (INeedleDataDistortionsRw) this.PhxClone()!;
            return this;
        }
    }
}
