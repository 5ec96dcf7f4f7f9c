/*
 * Holds one NeedleRangeMark per needle. Both constructors set outOfRangeValue to the same value as
 * defaultValue. The count constructor forces that value to NeedleRangeMark.Empty, while the array
 * constructor keeps the caller's default. IsDefault builds the occurrence set on demand and needs
 * exactly one distinct mark equal to the default. GetWriteable returns a PhxClone copy for
 * undo-capable or default buffers, and this instance otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    internal sealed class NeedleDataRangeMarks : NeedleDataBase<NeedleRangeMark>, INeedleDataRangeMarks, INeedleDataRangeMarksRw
    {
        public NeedleDataRangeMarks(int count, NeedleRangeMark value, NeedleRangeMark defaultValue)
            : base(count, value, defaultValue)
        {
            // Assigned after the base constructor, so the defaultValue argument is discarded here
            // and NeedleRangeMark.Empty becomes the default whatever the caller passed.
            this.defaultValue = NeedleRangeMark.Empty;
            this.outOfRangeValue = NeedleRangeMark.Empty;
        }

        public NeedleDataRangeMarks(NeedleRangeMark[] data, NeedleRangeMark defaultValue, HashSet<NeedleRangeMark>? newOccurances = null)
            : base(data, defaultValue, newOccurances)
        {
            this.defaultValue = defaultValue;
            this.outOfRangeValue = defaultValue;
        }

        public static NeedleDataRangeMarks Create(byte[] dataBuffer, CompressionKind compress, NeedleRangeMark defaultValue)
        {
            return new NeedleDataRangeMarks(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.NeedleRangeMarks;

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
            // Uses the field, so for count-built instances an entry is empty when it equals
            // NeedleRangeMark.Empty.
            return this[position] == this.defaultValue;
        }

        public override Type NeedleDataType => typeof(NeedleRangeMark);

        public INeedleDataRangeMarksRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (INeedleDataRangeMarksRw)this.PhxClone();
            }

            if (this.IsDefaultBuffer)
            {
                return (INeedleDataRangeMarksRw)this.PhxClone();
            }

            return this;
        }
    }
}
