/*
 * Holds one SelectionKind per needle position and reports itself as SelectionSearchHit through
 * Kind. Instances come from a count with a fill value, from an existing array, or from Create,
 * which decodes a compressed byte buffer first. IsDefault relies on the occurrences collection,
 * which is built on demand, while IsEmptyAt looks at a single position. GetWriteable decides
 * whether a writer gets a copy or this instance.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Selektiert NSSuche Hit Stückliste.
    /// </summary>
    internal sealed class NeedleDataSelectionSearchHit : NeedleDataBase<SelectionKind>, INeedleDataSelectionSearchHit, INeedleDataSelectionSearchHitRw
    {
        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der NeedleDataSelectionSearchHit-Klasse.
        /// </summary>
        public NeedleDataSelectionSearchHit(Int32 count, SelectionKind value, SelectionKind defaultValue) :
            base(count, value, defaultValue)
        {
        }

        public NeedleDataSelectionSearchHit(SelectionKind[] data, SelectionKind defaultValue) :
            base(data, defaultValue)
        {
        }

        public static NeedleDataSelectionSearchHit Create(Byte[] dataBuffer, CompressionKind compress, SelectionKind defaultValue)
        {
            // The compress argument selects how FromStream reads dataBuffer. The resulting array
            // goes straight to the array constructor.
            return new NeedleDataSelectionSearchHit(FromStream<SelectionKind>(dataBuffer, compress), defaultValue);
        }

        #endregion

        #region INeedleData

        internal override NeedleDataKind Kind => NeedleDataKind.SelectionSearchHit;

        public override Boolean IsDefault
        {
            get
            {
                if (occurrences == null)
                    UpdateOccurances();

                // Example: if occurrences holds exactly one entry and it equals defaultValue, the
                // result is true. If it holds that entry plus another value, Count is 2 and the
                // result is false without First() being reached.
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

        #region INeedleDataSelectionSearchHitRw

        /// <summary>
        /// Both flags lead to the same result, a clone, so their order does not change the outcome.
        /// Only when neither flag is set does the caller write straight into this instance.
        /// </summary>
        public INeedleDataSelectionSearchHitRw GetWriteable()
        {
            // Gibts keine Kopie im Undo Puffer,
            // dann hier eine Kopie erstellen!
            if (IsUndoAbility)
                return (INeedleDataSelectionSearchHitRw)this.PhxClone();

            if (IsDefaultBuffer)
                return (INeedleDataSelectionSearchHitRw)this.PhxClone();

            return this;
        }

        #endregion
    }
}
