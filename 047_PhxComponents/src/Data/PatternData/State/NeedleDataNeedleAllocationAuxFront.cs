/*
 * Holds one NeedleAllocationId per needle for the auxiliary front allocation kind and adds nothing
 * to NeedleDataBase beyond the kind-specific overrides. Create turns an encoded byte buffer into
 * the array through FromStream. IsDefault needs the lazily built occurrence set to contain exactly
 * one value equal to defaultValue. GetWriteable returns a PhxClone copy when IsUndoAbility or
 * IsDefaultBuffer is set, and this instance otherwise.
 */
using System;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    internal sealed class NeedleDataNeedleAllocationAuxFront : NeedleDataBase<NeedleAllocationId>, INeedleDataNeedleAllocationAuxFront, INeedleDataNeedleAllocationAuxFrontRw
    {
        public NeedleDataNeedleAllocationAuxFront(int count, NeedleAllocationId value, NeedleAllocationId defaultValue)
            : base(count, value, defaultValue)
        {
        }

        public NeedleDataNeedleAllocationAuxFront(NeedleAllocationId[] data, NeedleAllocationId defaultValue)
            : base(data, defaultValue, null)
        {
        }

        public static NeedleDataNeedleAllocationAuxFront Create(byte[] dataBuffer, CompressionKind compress, NeedleAllocationId defaultValue)
        {
            return new NeedleDataNeedleAllocationAuxFront(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.NeedleAllocationAuxFront;

        public override bool IsDefault
        {
            get
            {
                if (this.occurrences == null)
                {
                    this.UpdateOccurances();
                }

                // For example, a buffer filled only with defaultValue gives one occurrence and
                // true, while a single differing entry makes the count 2 and gives false.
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
        /// The returned object may be a copy, so later writes must go through it and not through
        /// this instance.
        /// </summary>
        public INeedleDataNeedleAllocationAuxFrontRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (INeedleDataNeedleAllocationAuxFrontRw)this.PhxClone();
            }

            if (IsDefaultBuffer)
            {
                return (INeedleDataNeedleAllocationAuxFrontRw)this.PhxClone();
            }

            return this;
        }
    }
}
