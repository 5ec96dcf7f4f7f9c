/*
 * Holds one byte flag per needle on top of NeedleDataBase. Instances come from a count and fill
 * value, an existing array, or Create, which decodes a byte buffer through FromStream. IsDefault
 * builds the occurrence set lazily and needs exactly one distinct byte equal to defaultValue.
 * GetWriteable returns a PhxClone copy when IsUndoAbility or IsDefaultBuffer is set, and otherwise
 * returns this instance.
 */
using System;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    internal sealed class NeedleDataProtectionFlag : NeedleDataBase<byte>, INeedleDataProtectionFlag, INeedleDataProtectionFlagRw
    {
        public NeedleDataProtectionFlag(int count, byte value, byte defaultValue)
            : base(count, value, defaultValue)
        {
        }

        public NeedleDataProtectionFlag(byte[] data, byte defaultValue)
            : base(data, defaultValue, null)
        {
        }

        public static NeedleDataProtectionFlag Create(byte[] dataBuffer, CompressionKind compress, byte defaultValue)
        {
            return new NeedleDataProtectionFlag(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.ProtectionFlag;

        public override bool IsDefault
        {
            get
            {
                if (this.occurrences == null)
                {
                    this.UpdateOccurances();
                }

                // For example, all entries 0 with default 0 gives true; a single 1 among them
                // makes two occurrences and false.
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

        public override Type NeedleDataType => typeof(byte);

        /// <summary>
        /// When a copy is returned, writes through it do not affect this instance.
        /// </summary>
        public INeedleDataProtectionFlagRw GetWriteable()
        {
            if (IsUndoAbility)
            {
                return (INeedleDataProtectionFlagRw)this.PhxClone();
            }

            if (IsDefaultBuffer)
            {
                return (INeedleDataProtectionFlagRw)this.PhxClone();
            }

            return this;
        }
    }
}
