/*
 * Holds one ushort per needle for the X offset kind, using NeedleDataBase for storage and
 * occurrence tracking. The count constructor always ends with a default of 65535, while the array
 * constructor keeps the caller's default. Both constructors set outOfRangeValue equal to the
 * default. IsDefault and IsEmptyAt compare whole values with defaultValue, and GetWriteable
 * returns a PhxClone copy when IsUndoAbility or IsDefaultBuffer is set.
 */
using System;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    internal sealed class NeedleDataKeOffsetX : NeedleDataBase<ushort>, INeedleDataKeOffsetX, INeedleDataKeOffsetXRw
    {
        public NeedleDataKeOffsetX(int count, ushort value, ushort defaultValue)
            : base(count, value, defaultValue)
        {
            // This runs after the base constructor, so the defaultValue argument is replaced: new
            // NeedleDataKeOffsetX(10, 0, 0) ends with defaultValue 65535.
            this.defaultValue = 65535;
            this.outOfRangeValue = 65535;
        }

        public NeedleDataKeOffsetX(ushort[] data, ushort defaultValue)
            : base(data, defaultValue, null)
        {
            this.defaultValue = defaultValue;
            this.outOfRangeValue = defaultValue;
        }

        public static NeedleDataKeOffsetX Create(byte[] dataBuffer, CompressionKind compress, ushort defaultValue)
        {
            return new NeedleDataKeOffsetX(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.KeOffsetX;

        public override bool IsDefault
        {
            get
            {
                if (this.occurrences == null)
                {
                    this.UpdateOccurances();
                }

                // A single distinct value equal to the default means the buffer is untouched; zero
                // values or several distinct values give false.
                if (this.occurrences.Count == 1)
                {
                    return this.occurrences.First().Equals(defaultValue);
                }

                return false;
            }
        }

        public override bool IsEmptyAt(int position)
        {
            return this[position] == defaultValue;
        }

        public override Type NeedleDataType => typeof(ushort);

        public INeedleDataKeOffsetXRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (INeedleDataKeOffsetXRw)this.PhxClone();
            }

            if (this.IsDefaultBuffer)
            {
                return (INeedleDataKeOffsetXRw)this.PhxClone();
            }

            return this;
        }
    }
}
