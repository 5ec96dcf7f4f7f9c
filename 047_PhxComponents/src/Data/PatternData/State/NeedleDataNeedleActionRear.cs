/*
 * Keeps one NeedleActionId per rear-bed needle and differs from the front-bed type mainly by
 * setting IsNeedleBedRear in both constructors. Create decodes a byte buffer with FromStream, and
 * its second overload also assigns RackingValue. IsDefault builds the occurrence set on first use
 * and is true only for a single distinct value equal to defaultValue. GetWriteable returns a
 * PhxClone copy for undo-capable or default buffers and returns this instance otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Rear-bed needle actions. They are flagged as rear bed and read OutsideForm outside the
    /// buffer.
    /// </summary>
    internal sealed class NeedleDataNeedleActionRear : NeedleDataBase<NeedleActionId>, INeedleDataNeedleActionRear, INeedleDataNeedleActionRearRw
    {
        public NeedleDataNeedleActionRear(int count, NeedleActionId value, NeedleActionId defaultValue)
            : base(count, value, defaultValue)
        {
            // Both constructors set this flag, so every instance of this type is marked as rear
            // bed however it was built.
            this.IsNeedleBedRear = true;
            outOfRangeValue = NeedleActionId.OutsideForm;
        }

        public NeedleDataNeedleActionRear(NeedleActionId[] data, NeedleActionId defaultValue, HashSet<NeedleActionId>? newOccurances = null)
            : base(data, defaultValue, newOccurances)
        {
            this.IsNeedleBedRear = true;
            outOfRangeValue = NeedleActionId.OutsideForm;
        }

        public static NeedleDataNeedleActionRear Create(byte[] dataBuffer, CompressionKind compress, NeedleActionId defaultValue)
        {
            return new NeedleDataNeedleActionRear(FromStream(dataBuffer, compress), defaultValue);
        }

        public static NeedleDataNeedleActionRear Create(byte[] dataBuffer, CompressionKind compress, NeedleActionId defaultValue, sbyte racking)
        {
            // RackingValue is set by an object initializer, so it is assigned after the
            // constructor has finished; the three-argument Create leaves it at whatever the base
            // gives it.
            return new NeedleDataNeedleActionRear(FromStream(dataBuffer, compress), defaultValue) { RackingValue = racking };
        }

        internal override NeedleDataKind Kind => NeedleDataKind.NeedleActionRear;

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

        public override Type NeedleDataType => typeof(NeedleActionId);

        /// <summary>
        /// Writes through a returned copy do not reach this instance; only the last branch hands
        /// out the original.
        /// </summary>
        public INeedleDataNeedleActionRearRw GetWriteable()
        {
            if (this.IsUndoAbility)
            {
                return (INeedleDataNeedleActionRearRw)this.PhxClone();
            }

            if (IsDefaultBuffer)
            {
                return (INeedleDataNeedleActionRearRw)this.PhxClone();
            }

            return this;
        }
    }
}
