/*
 * Holds one Key16 per needle position and reports itself as StitchLengthIndexFront through Kind.
 * The array constructor can also take a precomputed occurrences set, which it passes to the base
 * constructor. IsDefault and IsEmptyAt compare only the Key member against defaultValue.Key, and
 * IsDefault builds occurrences first when it is still null. GetWriteable returns a clone or this
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// StitchLengthIndex Stückliste.
    /// </summary>
    internal sealed class NeedleDataStitchLengthIndexFront : NeedleDataBase<Key16>, INeedleDataStitchLengthIndexFront, INeedleDataStitchLengthIndexFrontRw
    {
        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der NeedleDataStitchLengthIndexFront-Klasse.
        /// </summary>
        public NeedleDataStitchLengthIndexFront(Int32 count, Key16 value, Key16 defaultValue) :
            base(count, value, defaultValue)
        {
        }

        /// <summary>
        /// newOccurances is passed to the base unchanged. If the caller omits it, null is passed.
        /// </summary>
        public NeedleDataStitchLengthIndexFront(Key16[] data, Key16 defaultValue, HashSet<Key16>? newOccurances = null) :
            base(data, defaultValue, newOccurances)
        {
        }

        public static NeedleDataStitchLengthIndexFront Create(Byte[] dataBuffer, CompressionKind compress, Key16 defaultValue)
        {
            // Passing null means no occurrences set comes with the decoded data.
            return new NeedleDataStitchLengthIndexFront(FromStream<Key16>(dataBuffer, compress), defaultValue, null);
        }

        #endregion

        #region INeedleData

        internal override NeedleDataKind Kind => NeedleDataKind.StitchLengthIndexFront;

        public override Boolean IsDefault
        {
            get
            {
                if (occurrences == null)
                    UpdateOccurances();

                // The read of occurrences happens inside the lock on data. Without that lock,
                // other code that locks data could run at the same time as this check.
                lock (data)
                {
                    // Example: one entry whose Key equals defaultValue.Key gives true. The default
                    // plus any other Key gives two entries and false.
                    return occurrences.Count == 1 && occurrences.First().Key == defaultValue.Key;
                }
            }
        }

        public override Boolean IsEmptyAt(Int32 position)
        {
            // Only Key is compared, so members of Key16 other than Key do not affect emptiness.
            return this[position].Key == defaultValue.Key;
        }
        public override System.Type NeedleDataType
        {
            get
            {
                return typeof(Key16);
            }
        }

        #endregion

        #region INeedleDataStitchLengthIndexFrontRw

        /// <summary>
        /// Both conditions return a clone, so their order has no effect on the result. Only when
        /// neither holds does the caller get this instance.
        /// </summary>
        public INeedleDataStitchLengthIndexFrontRw GetWriteable()
        {

            // Gibts keine Kopie im Undo Puffer,
            // dann hier eine Kopie erstellen!
            if (IsUndoAbility)
                return (INeedleDataStitchLengthIndexFrontRw)this.PhxClone();

            if (IsDefaultBuffer)
                return (INeedleDataStitchLengthIndexFrontRw)this.PhxClone();

            return this;
        }

        #endregion
    }
}
