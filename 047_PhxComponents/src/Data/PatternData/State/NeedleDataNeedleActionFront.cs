/*
 * Keeps one NeedleActionId per front-bed needle, built from a count and fill value, from an
 * existing array, or by Create from an encoded byte buffer. IsDefault builds the occurrence set
 * lazily and reports true only when the buffer holds a single distinct value equal to
 * defaultValue. GetWriteable returns a PhxClone copy when IsUndoAbility or IsDefaultBuffer is set,
 * and otherwise returns this instance itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Front-bed needle actions. Reads outside the buffer yield OutsideForm rather than the
    /// default.
    /// </summary>
    internal sealed class NeedleDataNeedleActionFront : NeedleDataBase<NeedleActionId>, INeedleDataNeedleActionFront, INeedleDataNeedleActionFrontRw
    {
        public NeedleDataNeedleActionFront(int count, NeedleActionId value, NeedleActionId defaultValue)
            : base(count, value, defaultValue)
        {
            outOfRangeValue = NeedleActionId.OutsideForm;
        }

        public NeedleDataNeedleActionFront(NeedleActionId[] data, NeedleActionId defaultValue, HashSet<NeedleActionId>? newOccurances = null)
            : base(data, defaultValue, newOccurances)
        {
            outOfRangeValue = NeedleActionId.OutsideForm;
        }

        public static NeedleDataNeedleActionFront Create(byte[] dataBuffer, CompressionKind compress, NeedleActionId defaultValue)
        {
            return new NeedleDataNeedleActionFront(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.NeedleActionFront;

        public override bool IsDefault
        {
            get
            {
                if (this.occurrences == null)
                {
                    this.UpdateOccurances();
                }

                // An empty occurrence set and any mix of two or more actions both give false.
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
        /// Callers must write through the returned reference, because it may be a new copy rather
        /// than this instance.
        /// </summary>
        public INeedleDataNeedleActionFrontRw GetWriteable()
        {
            if (IsUndoAbility)
            {
                return (INeedleDataNeedleActionFrontRw)this.PhxClone();
            }

            if (IsDefaultBuffer)
            {
                return (INeedleDataNeedleActionFrontRw)this.PhxClone();
            }

            return this;
        }
    }
}
