/*
 * Holds one Key16 per needle position and reports itself as ShapeLineKeyBottom through Kind.
 * Values come from a count and fill value, from an array, or from Create decoding a compressed
 * buffer. Default and empty checks compare only the Key member of Key16 against defaultValue.Key,
 * not the whole value. GetWriteable returns either a clone or this instance.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Line Definition key bottom Stücklist.
    /// </summary>
    internal sealed class NeedleDataShapeLineKeyBottom : NeedleDataBase<Key16>, INeedleDataShapeLineKeyBottom, INeedleDataShapeLineKeyBottomRw
    {
        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der NeedleDataShapeLineKeyBottom-Klasse.
        /// </summary>
        public NeedleDataShapeLineKeyBottom(Int32 count, Key16 value, Key16 defaultValue) :
            base(count, value, defaultValue)
        {
        }

        public NeedleDataShapeLineKeyBottom(Key16[] data, Key16 defaultValue) :
            base(data, defaultValue)
        {
        }

        public static NeedleDataShapeLineKeyBottom Create(Byte[] dataBuffer, CompressionKind compress, Key16 defaultValue)
        {
            // FromStream decodes dataBuffer as Key16 elements according to compress, and the array
            // constructor adopts the result with the given default.
            return new NeedleDataShapeLineKeyBottom(FromStream<Key16>(dataBuffer, compress), defaultValue);
        }


        #endregion

        #region INeedleData

        internal override NeedleDataKind Kind => NeedleDataKind.ShapeLineKeyBottom;

        public override Boolean IsDefault
        {
            get
            {
                if (occurrences == null)
                    UpdateOccurances();

                // The occurrences check runs while holding the lock on data, so it is serialized
                // with any other code that locks the same object.
                lock (data)
                {
                    // Only Key is compared. A single entry whose Key equals defaultValue.Key
                    // counts as default even if its other members differ.
                    return occurrences.Count == 1 && occurrences.First().Key == defaultValue.Key;
                }
            }
        }

        public override Boolean IsEmptyAt(Int32 position)
        {
            // A position is empty when its Key matches defaultValue.Key. The rest of the Key16
            // value is ignored.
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

        #region INeedleDataShapeLineKeyBottomRw

        /// <summary>
        /// A clone is returned when undo is active or when the buffer is the default buffer. In
        /// every other case the caller edits this instance directly.
        /// </summary>
        public INeedleDataShapeLineKeyBottomRw GetWriteable()
        {
            // Gibts keine Kopie im Undo Puffer,
            // dann hier eine Kopie erstellen!
            if (IsUndoAbility)
                return (INeedleDataShapeLineKeyBottomRw)PhxClone();

            if (IsDefaultBuffer)
                return (INeedleDataShapeLineKeyBottomRw)PhxClone();

            return this;
        }

        #endregion
    }
}
