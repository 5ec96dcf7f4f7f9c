/*
 * Holds one KwLayer per needle on top of NeedleDataBase. Instances come from a count and fill
 * value, an existing array, or Create, which decodes a byte buffer with FromStream. IsDefault
 * builds the occurrence set on first use and is true only for a single distinct layer equal to
 * defaultValue. GetWriteable returns a PhxClone copy when IsUndoAbility or IsDefaultBuffer is set,
 * and this instance otherwise.
 */
using System;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    internal sealed class NeedleDataRowLayer : NeedleDataBase<KwLayer>, INeedleDataRowLayer, INeedleDataRowLayerRw
    {
        public NeedleDataRowLayer(int count, KwLayer value, KwLayer defaultValue)
            : base(count, value, defaultValue)
        {
        }

        public NeedleDataRowLayer(KwLayer[] data, KwLayer defaultValue)
            : base(data, defaultValue, null)
        {
        }

        public static NeedleDataRowLayer Create(byte[] dataBuffer, CompressionKind compress, KwLayer defaultValue)
        {
            return new NeedleDataRowLayer(FromStream(dataBuffer, compress), defaultValue);
        }

        internal override NeedleDataKind Kind => NeedleDataKind.RowLayer;

        public override bool IsDefault
        {
            get
            {
                if (this.occurrences == null)
                {
                    this.UpdateOccurances();
                }

                // An empty set or two or more distinct layers give false.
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

        public override Type NeedleDataType => typeof(KwLayer);

        /// <summary>
        /// Callers must write through the returned reference, since it may be a copy rather than
        /// this instance.
        /// </summary>
        public INeedleDataRowLayerRw GetWriteable()
        {
            if (IsUndoAbility)
            {
                return (INeedleDataRowLayerRw)this.PhxClone();
            }

            if (IsDefaultBuffer)
            {
                return (INeedleDataRowLayerRw)this.PhxClone();
            }

            return this;
        }
    }
}
