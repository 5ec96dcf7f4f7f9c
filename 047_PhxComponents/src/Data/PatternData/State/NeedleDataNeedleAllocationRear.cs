/*
 * Holds one NeedleAllocationId per rear-bed needle. It matches the front allocation type except
 * that both constructors set IsNeedleBedRear. Create decodes an encoded byte buffer with
 * FromStream. IsDefault builds the occurrence set on first use and is true only for a single
 * distinct value equal to defaultValue. GetWriteable returns a PhxClone copy for undo-capable or
 * default buffers, and this instance otherwise.
 */
using System;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    internal sealed class NeedleDataNeedleAllocationRear : NeedleDataBase<NeedleAllocationId>, INeedleDataNeedleAllocationRear, INeedleDataNeedleAllocationRearRw
    {
        public NeedleDataNeedleAllocationRear(int count, NeedleAllocationId value, NeedleAllocationId defaultValue)
            : base(count, value, defaultValue)
        {
            // Every constructor path sets this flag, so instances of this type are always marked
            // as rear bed.
            this.IsNeedleBedRear = true;
        }

        public NeedleDataNeedleAllocationRear(NeedleAllocationId[] data, NeedleAllocationId defaultValue)
            : base(data, defaultValue, null)
        {
            this.IsNeedleBedRear = true;
        }

        public static NeedleDataNeedleAllocationRear Create(byte[] dataBuffer, CompressionKind compress, NeedleAllocationId defaultValue)
        {
            return new NeedleDataNeedleAllocationRear(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.NeedleAllocationRear;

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

        public override bool IsEmptyAt(int position)
        {
            return this[position] == defaultValue;
        }

        public override Type NeedleDataType => typeof(NeedleAllocationId);

        /// <summary>
        /// Writes through a copy returned by the first two branches leave this instance unchanged.
        /// </summary>
        public INeedleDataNeedleAllocationRearRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (INeedleDataNeedleAllocationRearRw)this.PhxClone();
            }

            if (IsDefaultBuffer)
            {
                return (INeedleDataNeedleAllocationRearRw)this.PhxClone();
            }

            return this;
        }
    }
}
