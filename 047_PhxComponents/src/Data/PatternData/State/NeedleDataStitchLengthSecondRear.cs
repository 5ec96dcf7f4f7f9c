/*
 * Holds one StitchLengthSecondKind per needle position for the rear bed and reports itself as
 * StitchLengthSecondRear through Kind. Both constructors set IsNeedleBedRear. Create either
 * decodes a compressed buffer alone or also assigns RackingValue. The array constructor may also
 * receive an occurrences set for the base. IsDefault and IsEmptyAt compare whole values with
 * defaultValue. GetWriteable returns a clone or this instance.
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
    internal sealed class NeedleDataStitchLengthSecondRear : NeedleDataBase<StitchLengthSecondKind>, INeedleDataStitchLengthSecondRear, INeedleDataStitchLengthSecondRearRw
    {
        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der NeedleDataStitchLengthSecondRear-Klasse.
        /// </summary>
        public NeedleDataStitchLengthSecondRear(Int32 count, StitchLengthSecondKind value, StitchLengthSecondKind defaultValue) :
            base(count, value, defaultValue)
        {
            // Both constructors set this flag, so every instance, including those from either
            // Create overload, reports the rear bed.
            IsNeedleBedRear = true;
        }

        public NeedleDataStitchLengthSecondRear(StitchLengthSecondKind[] data, StitchLengthSecondKind defaultValue, HashSet<StitchLengthSecondKind>? newOccurances = null) :
            base(data, defaultValue, newOccurances)
        {
            IsNeedleBedRear = true;
        }

        public static NeedleDataStitchLengthSecondRear Create(Byte[] dataBuffer, CompressionKind compress, StitchLengthSecondKind defaultValue)
        {
            // This overload leaves RackingValue as the constructor left it and passes no
            // occurrences set.
            return new NeedleDataStitchLengthSecondRear(FromStream<StitchLengthSecondKind>(dataBuffer, compress), defaultValue, null);
        }

        public static NeedleDataStitchLengthSecondRear Create(Byte[] dataBuffer, CompressionKind compress, StitchLengthSecondKind defaultValue, SByte racking)
        {
            // RackingValue is assigned by the object initializer after the constructor has
            // finished. A SByte racking can range from -128 to 127.
            return new NeedleDataStitchLengthSecondRear(FromStream<StitchLengthSecondKind>(dataBuffer, compress), defaultValue, null)
            {
                RackingValue = racking
            };
        }

        #endregion

        #region INeedleData

        internal override NeedleDataKind Kind => NeedleDataKind.StitchLengthSecondRear;

        public override Boolean IsDefault
        {
            get
            {
                if (occurrences == null)
                    UpdateOccurances();

                // UpdateOccurances runs just before this line only while occurrences is null. The
                // result is true only when the single entry equals defaultValue.
                return occurrences.Count == 1 && occurrences.First().Equals(defaultValue);
            }
        }

        public override Boolean IsEmptyAt(Int32 position)
        {
            // This compares the whole enum value, unlike the Key16 lists, which compare only Key.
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

        #region INeedleDataStitchLengthSecondRearRw

        /// <summary>
        /// Writers must keep the returned reference. When undo is active or the buffer is the
        /// default buffer, it is a clone, and edits to it leave this instance unchanged.
        /// </summary>
        public INeedleDataStitchLengthSecondRearRw GetWriteable()
        {

            // Gibts keine Kopie im Undo Puffer,
            // dann hier eine Kopie erstellen!
            if (IsUndoAbility)
                return (INeedleDataStitchLengthSecondRearRw)this.PhxClone();

            if (IsDefaultBuffer)
                return (INeedleDataStitchLengthSecondRearRw)this.PhxClone();

            return this;
        }

        #endregion
    }
}
