/*
 * Holds one OldFormFlags value per needle with only the overrides NeedleDataBase needs: the kind,
 * the element type and the default checks. It implements no read/write interface and has no
 * GetWriteable, so callers work with the instance through the base type. Create decodes the byte
 * buffer with FromStream into the array constructor.
 */
using System;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    internal sealed class NeedleDataOldShapeFlags : NeedleDataBase<PatternData.OldFormFlags>
    {
        public NeedleDataOldShapeFlags(int count, PatternData.OldFormFlags value, PatternData.OldFormFlags defaultValue)
            : base(count, value, defaultValue)
        {
        }

        public NeedleDataOldShapeFlags(PatternData.OldFormFlags[] data, PatternData.OldFormFlags defaultValue)
            : base(data, defaultValue, null)
        {
        }

        public static NeedleDataOldShapeFlags Create(byte[] dataBuffer, CompressionKind compress, PatternData.OldFormFlags defaultValue)
        {
            return new NeedleDataOldShapeFlags(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.OldShapeFlags;

        public override bool IsDefault
        {
            get
            {
                if (this.occurrences == null)
                {
                    this.UpdateOccurances();
                }

                // IsDefault builds the occurrence set on demand and is true only when a single
                // flags value occurs and it equals defaultValue.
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

        public override Type NeedleDataType => typeof(PatternData.OldFormFlags);
    }
}
