/*
 * Holds one NeedleAllocationId per front-bed needle and supplies the kind, the type and the
 * default checks on top of NeedleDataBase. Create decodes an encoded byte buffer through
 * FromStream into the array constructor. IsDefault builds the occurrence set lazily and needs
 * exactly one distinct value equal to defaultValue. GetWriteable hands out a PhxClone copy when
 * IsUndoAbility or IsDefaultBuffer is set, and this instance in every other case.
 */
using System;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    internal sealed class NeedleDataNeedleAllocationFront : NeedleDataBase<NeedleAllocationId>, INeedleDataNeedleAllocationFront, INeedleDataNeedleAllocationFrontRw
    {
        public NeedleDataNeedleAllocationFront(int count, NeedleAllocationId value, NeedleAllocationId defaultValue)
            : base(count, value, defaultValue)
        {
        }

        public NeedleDataNeedleAllocationFront(NeedleAllocationId[] data, NeedleAllocationId defaultValue)
            : base(data, defaultValue, null)
        {
        }

        public static NeedleDataNeedleAllocationFront Create(byte[] dataBuffer, CompressionKind compress, NeedleAllocationId defaultValue)
        {
            return new NeedleDataNeedleAllocationFront(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.NeedleAllocationFront;

        public override bool IsDefault
        {
            get
            {
                if (this.occurrences == null)
                {
                    this.UpdateOccurances();
                }

                // Zero occurrences or two or more distinct allocations both lead to false.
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
        /// Callers must keep using the returned reference, because it may be a fresh copy.
        /// </summary>
        public INeedleDataNeedleAllocationFrontRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (INeedleDataNeedleAllocationFrontRw)this.PhxClone();
            }

            if (IsDefaultBuffer)
            {
                return (INeedleDataNeedleAllocationFrontRw)this.PhxClone();
            }

            return this;
        }
    }
}
