/*
 * Stores one ushort per needle for the X offset channel and answers whether the whole row still
 * holds nothing but its default value. An instance is built from a count and a fill value, or from
 * an array that FromStream decodes in Create. IsDefault rebuilds the base occurrence set only when
 * it is missing. GetWriteable decides whether a caller may edit this instance directly or gets a
 * clone.
 */
using System;
using System.Linq;

using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State {
    internal sealed class NeedleDataCaOffsetX : NeedleDataBase<ushort>, INeedleDataCaOffsetXRw, INeedleDataCaOffsetX {
        /// <summary>
        /// The base receives the passed defaultValue, but the default and out-of-range values are
        /// then both set to 65535. From then on, IsEmptyAt compares against 65535.
        /// </summary>
        public NeedleDataCaOffsetX(int count, ushort value, ushort defaultValue) : base(count, value, defaultValue) {
            this.defaultValue = 65535;
            this.outOfRangeValue = 65535;
        }

        public NeedleDataCaOffsetX(ushort[] data, ushort defaultValue) : base(data, defaultValue) {
            this.defaultValue = defaultValue;
            this.outOfRangeValue = defaultValue;
        }

        public static NeedleDataCaOffsetX Create(byte[] dataBuffer, CompressionKind compress, ushort defaultValue) {
            return new NeedleDataCaOffsetX(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.CaOffsetX;

        public override bool IsDefault {
            get {
                // The occurrence set is built on first read and after anything clears it. Example:
                // data {4,4,4} with default 4 has one entry equal to the default, so the result is
                // true; data {4,9} gives false.
                if (occurrences == null) this.UpdateOccurances();
                return occurrences!.Count == 1 && occurrences!.First().Equals(defaultValue);
            }
        }

        public override bool IsEmptyAt(int position) {
            return this[position] == this.defaultValue;
        }

        public override Type NeedleDataType => typeof(ushort);

        /// <summary>
        /// Returns a clone when undo is enabled or IsDefaultBuffer is set, so writes through the
        /// result leave this instance unchanged. Otherwise it returns this.
        /// </summary>
        public INeedleDataCaOffsetXRw GetWriteable() {
            if (IsUndoAbility)
                return (INeedleDataCaOffsetXRw) this.PhxClone()!;
            if(IsDefaultBuffer) return (INeedleDataCaOffsetXRw) this.PhxClone()!;
            return this;
        }
    }
}
