/*
 * Holds one ushort per needle for the Y offset kind and mirrors the X offset type. The count
 * constructor forces both defaultValue and outOfRangeValue to 65535. The array constructor uses
 * the caller's default for both. IsDefault builds the occurrence set on demand and needs exactly
 * one distinct value equal to the default. GetWriteable returns a PhxClone copy for undo-capable
 * or default buffers and otherwise returns this instance.
 */
using System;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    internal sealed class NeedleDataKeOffsetY : NeedleDataBase<ushort>, INeedleDataKeOffsetY, INeedleDataKeOffsetYRw
    {
        public NeedleDataKeOffsetY(int count, ushort value, ushort defaultValue)
            : base(count, value, defaultValue)
        {
            // This overrides the defaultValue argument after the base constructor has run; a
            // caller passing 0 still gets 65535 as default.
            this.defaultValue = 65535;
            this.outOfRangeValue = 65535;
        }

        public NeedleDataKeOffsetY(ushort[] data, ushort defaultValue)
            : base(data, defaultValue, null)
        {
            this.defaultValue = defaultValue;
            this.outOfRangeValue = defaultValue;
        }

        public static NeedleDataKeOffsetY Create(byte[] dataBuffer, CompressionKind compress, ushort defaultValue)
        {
            return new NeedleDataKeOffsetY(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.KeOffsetY;

        public override bool IsDefault
        {
            get
            {
                if (this.occurrences == null)
                {
                    this.UpdateOccurances();
                }

                if (this.occurrences.Count == 1)
                {
                    return this.occurrences.First().Equals(defaultValue);
                }

                return false;
            }
        }

        /// <summary>
        /// An entry counts as empty when it equals defaultValue, which is 65535 for instances built
        /// from a count.
        /// </summary>
        public override bool IsEmptyAt(int position)
        {
            return this[position] == defaultValue;
        }

        public override Type NeedleDataType => typeof(ushort);

        public INeedleDataKeOffsetYRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (INeedleDataKeOffsetYRw)this.PhxClone();
            }

            if (this.IsDefaultBuffer)
            {
                return (INeedleDataKeOffsetYRw)this.PhxClone();
            }

            return this;
        }
    }
}
