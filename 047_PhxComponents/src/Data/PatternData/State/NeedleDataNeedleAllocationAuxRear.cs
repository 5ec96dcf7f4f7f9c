/*
 * Holds one NeedleAllocationId per needle for the auxiliary rear allocation kind. Both
 * constructors mark the instance as rear bed. Create decodes the byte buffer with FromStream and
 * passes no precomputed occurrence set. IsDefault builds that set on demand and is true only when
 * it holds a single value equal to defaultValue. GetWriteable gives a PhxClone copy for
 * undo-capable or default buffers, and this instance otherwise.
 */
using System;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    internal sealed class NeedleDataNeedleAllocationAuxRear : NeedleDataBase<NeedleAllocationId>, INeedleDataNeedleAllocationAuxRear, INeedleDataNeedleAllocationAuxRearRw
    {
        public NeedleDataNeedleAllocationAuxRear(int count, NeedleAllocationId value, NeedleAllocationId defaultValue)
            : base(count, value, defaultValue)
        {
            // Set in both constructors, so every instance of this type carries the rear-bed flag,
            // including those made through Create.
            this.IsNeedleBedRear = true;
        }

        public NeedleDataNeedleAllocationAuxRear(NeedleAllocationId[] data, NeedleAllocationId defaultValue)
            : base(data, defaultValue, null)
        {
            this.IsNeedleBedRear = true;
        }

        public static NeedleDataNeedleAllocationAuxRear Create(byte[] dataBuffer, CompressionKind compress, NeedleAllocationId defaultValue)
        {
            return new NeedleDataNeedleAllocationAuxRear(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.NeedleAllocationAuxRear;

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
        /// Only the last branch returns the original, so only then do writes through the result
        /// change this instance.
        /// </summary>
        public INeedleDataNeedleAllocationAuxRearRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (INeedleDataNeedleAllocationAuxRearRw)this.PhxClone();
            }

            if (IsDefaultBuffer)
            {
                return (INeedleDataNeedleAllocationAuxRearRw)this.PhxClone();
            }

            return this;
        }
    }
}
