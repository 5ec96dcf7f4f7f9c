/*
 * Stores one SelectionKind value per needle position. An instance is built from a count and a fill
 * value, from an existing array, or through Create from a compressed byte buffer. IsDefault and
 * IsEmptyAt both measure the data against defaultValue. GetWriteable returns either a clone or
 * this same instance, so callers must write through the object it returns.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Selection Stückliste.
    /// </summary>
    internal sealed class NeedleDataSelection : NeedleDataBase<SelectionKind>, INeedleDataSelection, INeedleDataSelectionRw
    {
        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der NeedleDataSelection-Klasse.
        /// </summary>
        public NeedleDataSelection(Int32 count, SelectionKind value, SelectionKind defaultValue) :
            base(count, value, defaultValue)
        {
        }

        public NeedleDataSelection(SelectionKind[] data, SelectionKind defaultValue) :
            base(data, defaultValue)
        {
        }

        public static NeedleDataSelection Create(Byte[] dataBuffer, CompressionKind compress, SelectionKind defaultValue)
        {
            // FromStream decodes the buffer according to compress into a SelectionKind array,
            // which the array constructor then takes together with the given default.
            return new NeedleDataSelection(FromStream<SelectionKind>(dataBuffer, compress), defaultValue);
        }

        #endregion

        #region INeedleData

        internal override NeedleDataKind Kind => NeedleDataKind.Selection;

        public override Boolean IsDefault
        {
            get
            {
                // occurrences is filled only while it is still null, so the first IsDefault query
                // triggers UpdateOccurances.
                if (occurrences == null)
                    UpdateOccurances();

                // Checking Count == 1 first keeps First() from running on an empty collection,
                // where it would throw. Zero entries, several entries, or one entry that is not
                // defaultValue all give false.
                return occurrences.Count == 1 && occurrences.First().Equals(defaultValue);
            }
        }

        public override Boolean IsEmptyAt(Int32 position)
        {
            return this[position] == defaultValue;
        }

        public override System.Type NeedleDataType
        {
            get
            {
                return typeof(SelectionKind);
            }
        }

        #endregion

        #region INeedleDataSelectionRw

        public INeedleDataSelectionRw GetWriteable()
        {
            // Gibts keine Kopie im Undo Puffer,
            // dann hier eine Kopie erstellen!
            if (IsUndoAbility)
                return (INeedleDataSelectionRw)this.PhxClone();

            if (IsDefaultBuffer)
                return (INeedleDataSelectionRw)this.PhxClone();

            return this;
        }

        #endregion
    }
}
