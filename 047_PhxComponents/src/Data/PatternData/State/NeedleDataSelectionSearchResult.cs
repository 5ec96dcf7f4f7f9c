/*
 * Keeps one SelectionKind per needle position and reports itself as SelectionSearchResult through
 * Kind. It can be filled from a count and a value, from an array, or from a compressed buffer
 * through Create. IsDefault and IsEmptyAt both compare against defaultValue, and IsDefault first
 * makes sure occurrences exists. GetWriteable returns a clone for undo-enabled or default-buffer
 * instances and this instance otherwise.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Selektiert NSSuche Result Stückliste.
    /// </summary>
    internal sealed class NeedleDataSelectionSearchResult : NeedleDataBase<SelectionKind>, INeedleDataSelectionSearchResult, INeedleDataSelectionSearchResultRw
    {
        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der NeedleDataSelectionSearchResult-Klasse.
        /// </summary>
        public NeedleDataSelectionSearchResult(Int32 count, SelectionKind value, SelectionKind defaultValue) :
            base(count, value, defaultValue)
        {
        }

        public NeedleDataSelectionSearchResult(SelectionKind[] data, SelectionKind defaultValue) :
            base(data, defaultValue)
        {
        }

        public static NeedleDataSelectionSearchResult Create(Byte[] dataBuffer, CompressionKind compress, SelectionKind defaultValue)
        {
            // FromStream must yield a SelectionKind array, because that is the element type the
            // array constructor expects.
            return new NeedleDataSelectionSearchResult(FromStream<SelectionKind>(dataBuffer, compress), defaultValue);
        }

        #endregion

        #region INeedleData

        internal override NeedleDataKind Kind => NeedleDataKind.SelectionSearchResult;

        public override Boolean IsDefault
        {
            get
            {
                if (occurrences == null)
                    UpdateOccurances();

                // The whole list counts as default only when occurrences has a single entry equal
                // to defaultValue. An empty collection gives false, because Count is checked
                // before First().
                return occurrences.Count == 1 && occurrences.First().Equals(defaultValue);
            }
        }

        public override Boolean IsEmptyAt(Int32 position)
        {
            // There is no bounds check here: position goes directly to the indexer, and whatever
            // the indexer does with an out-of-range value applies.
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

        #region INeedleDataSelectionSearchResultRw

        /// <summary>
        /// Each cast throws InvalidCastException if the object from PhxClone does not implement
        /// INeedleDataSelectionSearchResultRw.
        /// </summary>
        public INeedleDataSelectionSearchResultRw GetWriteable()
        {
            // Gibts keine Kopie im Undo Puffer,
            // dann hier eine Kopie erstellen!
            if (IsUndoAbility)
                return (INeedleDataSelectionSearchResultRw)this.PhxClone();

            if (IsDefaultBuffer)
                return (INeedleDataSelectionSearchResultRw)this.PhxClone();

            return this;
        }

        #endregion
    }
}
