/*
 * Stores one ushort per needle for the Y offset channel and reports whether the row holds only its
 * default value. It is built from a count and a fill value, or from an array decoded by
 * FromStream. The occurrence set behind IsDefault is rebuilt lazily, and GetWriteable chooses
 * between this instance and a clone for callers that write.
 */
using System;
using System.Linq;

using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State {
    internal sealed class NeedleDataCaOffsetY : NeedleDataBase<ushort>, INeedleDataCaOffsetYRw, INeedleDataCaOffsetY {
        /// <summary>
        /// The defaultValue argument reaches the base, yet the default and out-of-range values are
        /// then overwritten with 65535. IsEmptyAt therefore tests against 65535.
        /// </summary>
        public NeedleDataCaOffsetY(int count, ushort value, ushort defaultValue) : base(count, value, defaultValue) {
            this.defaultValue = 65535;
            this.outOfRangeValue = 65535;
        }

        public NeedleDataCaOffsetY(ushort[] data, ushort defaultValue) : base(data, defaultValue) {
            this.defaultValue = defaultValue;
            this.outOfRangeValue = defaultValue;
        }

        public static NeedleDataCaOffsetY Create(byte[] dataBuffer, CompressionKind compress, ushort defaultValue) {
            return new NeedleDataCaOffsetY(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.CaOffsetY;

        public override bool IsDefault {
            get {
                // The result is true only when the occurrence set has exactly one entry and that
                // entry equals the default. An empty set gives false.
                if (occurrences == null) this.UpdateOccurances();
                return occurrences!.Count == 1 && occurrences!.First().Equals(defaultValue);
            }
        }

        public override bool IsEmptyAt(int position) {
            return this[position] == this.defaultValue;
        }

        public override Type NeedleDataType => typeof(ushort);

        /// <summary>
        /// A clone is handed out while undo is active or while IsDefaultBuffer is set. Only
        /// otherwise can the caller mutate this instance.
        /// </summary>
        public INeedleDataCaOffsetYRw GetWriteable() {
            if (IsUndoAbility)
                return (INeedleDataCaOffsetYRw) this.PhxClone()!;
            if(IsDefaultBuffer) return (INeedleDataCaOffsetYRw) this.PhxClone()!;
            return this;
        }
    }
}
