/*
 * Holds one Key16 per needle position for the rear bed and reports itself as StitchLengthIndexRear
 * through Kind. Both constructors set IsNeedleBedRear. One Create overload also sets RackingValue
 * from a signed byte. The array constructor accepts an optional occurrences set for the base
 * constructor. IsDefault and IsEmptyAt compare only Key against defaultValue.Key. GetWriteable
 * returns a clone or this instance.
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
    internal sealed class NeedleDataStitchLengthIndexRear : NeedleDataBase<Key16>, INeedleDataStitchLengthIndexRear, INeedleDataStitchLengthIndexRearRw
    {
        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der NeedleDataStitchLengthIndexRear-Klasse.
        /// </summary>
        public NeedleDataStitchLengthIndexRear(Int32 count, Key16 value, Key16 defaultValue) :
            base(count, value, defaultValue)
        {
            // Setting this in both constructors makes every instance report the rear bed,
            // whichever path creates it.
            IsNeedleBedRear = true;
        }

        public NeedleDataStitchLengthIndexRear(Key16[] data, Key16 defaultValue, HashSet<Key16>? newOccurances = null) :
            base(data, defaultValue, newOccurances)
        {
            IsNeedleBedRear = true;
        }

        public static NeedleDataStitchLengthIndexRear Create(Byte[] dataBuffer, CompressionKind compress, Key16 defaultValue)
        {
            // This overload leaves RackingValue untouched and passes no occurrences set.
            return new NeedleDataStitchLengthIndexRear(FromStream<Key16>(dataBuffer, compress), defaultValue, null);
        }

        public static NeedleDataStitchLengthIndexRear Create(Byte[] dataBuffer, CompressionKind compress, Key16 defaultValue, SByte racking)
        {
            // The object initializer runs after the constructor, so RackingValue is set on an
            // instance whose IsNeedleBedRear is already true. racking is a SByte, so it ranges
            // from -128 to 127.
            return new NeedleDataStitchLengthIndexRear(FromStream<Key16>(dataBuffer, compress), defaultValue, null)
            {
                RackingValue = racking
            };
        }

        #endregion

        #region INeedleData

        internal override NeedleDataKind Kind => NeedleDataKind.StitchLengthIndexRear;

        public override Boolean IsDefault
        {
            get
            {
                if (occurrences == null)
                    UpdateOccurances();

                lock (data)
                {
                    // This check runs inside the lock on data. Count == 1 guards First(), so an
                    // empty collection gives false instead of throwing.
                    return occurrences.Count == 1 && occurrences.First().Key == defaultValue.Key;
                }
            }
        }

        public override Boolean IsEmptyAt(Int32 position)
        {
            // A position is empty when its Key equals defaultValue.Key, whatever its other members
            // hold.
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

        #region INeedleDataStitchLengthIndexRearRw

        /// <summary>
        /// The clone path applies when undo is active or the buffer is the default buffer.
        /// Otherwise writes go straight into this instance.
        /// </summary>
        public INeedleDataStitchLengthIndexRearRw GetWriteable()
        {

            // Gibts keine Kopie im Undo Puffer,
            // dann hier eine Kopie erstellen!
            if (IsUndoAbility)
                return (INeedleDataStitchLengthIndexRearRw)this.PhxClone();

            if (IsDefaultBuffer)
                return (INeedleDataStitchLengthIndexRearRw)this.PhxClone();

            return this;
        }

        #endregion
    }
}
