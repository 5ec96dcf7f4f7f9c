/*
 * Holds one Key16 per needle position and reports itself as ShapeLineKeyLeft through Kind. It
 * offers the same three ways in as the other Key16 lists: a count and fill value, an array, or a
 * compressed buffer through Create. IsDefault and IsEmptyAt compare only Key against
 * defaultValue.Key. GetWriteable decides whether a writer receives a copy or this instance.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Line Definition key Left Stücklist.
    /// </summary>
    internal sealed class NeedleDataShapeLineKeyLeft : NeedleDataBase<Key16>, INeedleDataShapeLineKeyLeft, INeedleDataShapeLineKeyLeftRw
    {
        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der NeedleDataShapeLineKeyLeft-Klasse.
        /// </summary>
        public NeedleDataShapeLineKeyLeft(Int32 count, Key16 value, Key16 defaultValue) :
            base(count, value, defaultValue)
        {
        }

        public NeedleDataShapeLineKeyLeft(Key16[] data, Key16 defaultValue) :
            base(data, defaultValue)
        {
        }

        public static NeedleDataShapeLineKeyLeft Create(Byte[] dataBuffer, CompressionKind compress, Key16 defaultValue)
        {
            // The decoded array from FromStream becomes this instance's data. compress must match
            // how dataBuffer was encoded for the decode to fit.
            return new NeedleDataShapeLineKeyLeft(FromStream<Key16>(dataBuffer, compress), defaultValue);
        }


        #endregion

        #region INeedleData

        internal override NeedleDataKind Kind => NeedleDataKind.ShapeLineKeyLeft;

        public override Boolean IsDefault
        {
            get
            {
                // occurrences is built by UpdateOccurances on first need and reused while it stays
                // non-null.
                if (occurrences == null)
                    UpdateOccurances();

                lock (data)
                {
                    // Example: one entry whose Key equals defaultValue.Key gives true. Two
                    // entries, or none, give false, and Count == 1 is tested before First() so an
                    // empty collection does not throw.
                    return occurrences.Count == 1 && occurrences.First().Key == defaultValue.Key;
                }
            }
        }

        public override Boolean IsEmptyAt(Int32 position)
        {
            // Only the Key member decides emptiness; bounds handling is left to the indexer.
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

        #region INeedleDataShapeLineKeyLeftRw

        /// <summary>
        /// Each cast throws InvalidCastException if the clone does not implement
        /// INeedleDataShapeLineKeyLeftRw.
        /// </summary>
        public INeedleDataShapeLineKeyLeftRw GetWriteable()
        {
            // Gibts keine Kopie im Undo Puffer,
            // dann hier eine Kopie erstellen!
            if (IsUndoAbility)
                return (INeedleDataShapeLineKeyLeftRw)PhxClone();

            if (IsDefaultBuffer)
                return (INeedleDataShapeLineKeyLeftRw)PhxClone();

            return this;
        }

        #endregion
    }
}
