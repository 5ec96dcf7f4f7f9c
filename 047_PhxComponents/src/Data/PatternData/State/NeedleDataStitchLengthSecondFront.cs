/*
 * Holds one StitchLengthSecondKind per needle position and reports itself as
 * StitchLengthSecondFront through Kind. Instances come from a count and value, from an array with
 * an optional occurrences set, or from Create, which decodes a compressed buffer. IsDefault and
 * IsEmptyAt compare whole values with defaultValue. Unlike the Key16 lists, IsDefault takes no
 * lock here. GetWriteable returns a clone or this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// StitchLengthSecond Stückliste.
    /// </summary>
    internal sealed class NeedleDataStitchLengthSecondFront : NeedleDataBase<StitchLengthSecondKind>, INeedleDataStitchLengthSecondFront, INeedleDataStitchLengthSecondFrontRw
    {
        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der NeedleDataStitchLengthSecondFront-Klasse.
        /// </summary>
        public NeedleDataStitchLengthSecondFront(Int32 count, StitchLengthSecondKind value, StitchLengthSecondKind defaultValue) :
            base(count, value, defaultValue)
        {
        }

        /// <summary>
        /// The optional newOccurances set is passed to the base along with the data. If it is
        /// omitted, the base receives null.
        /// </summary>
        public NeedleDataStitchLengthSecondFront(StitchLengthSecondKind[] data, StitchLengthSecondKind defaultValue, HashSet<StitchLengthSecondKind>? newOccurances = null) :
            base(data, defaultValue, newOccurances)
        {
        }

        public static NeedleDataStitchLengthSecondFront Create(Byte[] dataBuffer, CompressionKind compress, StitchLengthSecondKind defaultValue)
        {
            // FromStream decodes dataBuffer into StitchLengthSecondKind values according to
            // compress. The constructor gets null for the occurrences set.
            return new NeedleDataStitchLengthSecondFront(FromStream<StitchLengthSecondKind>(dataBuffer, compress), defaultValue, null);
        }

        #endregion

        #region INeedleData

        internal override NeedleDataKind Kind => NeedleDataKind.StitchLengthSecondFront;

        public override Boolean IsDefault
        {
            get
            {
                if (occurrences == null)
                    UpdateOccurances();

                // Example: occurrences holding only defaultValue gives true. Holding defaultValue
                // plus another kind gives Count 2 and false. An empty collection gives false
                // before First() is reached.
                return occurrences.Count == 1 && occurrences.First().Equals(defaultValue);
            }
        }

        public override Boolean IsEmptyAt(Int32 position)
        {
            // The whole value is compared with defaultValue, and position goes to the indexer
            // without a bounds check here.
            return this[position] == defaultValue;
        }
        public override System.Type NeedleDataType
        {
            get
            {
                return typeof(StitchLengthSecondKind);
            }
        }

        #endregion

        #region INeedleDataStitchLengthSecondFrontRw

        /// <summary>
        /// Each cast throws InvalidCastException if the clone does not implement
        /// INeedleDataStitchLengthSecondFrontRw. Outside the undo and default-buffer cases, this
        /// instance itself is returned.
        /// </summary>
        public INeedleDataStitchLengthSecondFrontRw GetWriteable()
        {

            // Gibts keine Kopie im Undo Puffer,
            // dann hier eine Kopie erstellen!
            if (IsUndoAbility)
                return (INeedleDataStitchLengthSecondFrontRw)this.PhxClone();

            if (IsDefaultBuffer)
                return (INeedleDataStitchLengthSecondFrontRw)this.PhxClone();

            return this;
        }

        #endregion
    }
}
