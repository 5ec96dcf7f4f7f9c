/*
 * Builds a precondition-check evidence message reporting that a table holds more than one entry
 * for the same index. Both constructors record the table name and the index as named string
 * parameters and keep them as properties. They attach pin positions as back-references and set the
 * same development text, and they differ only in how those pins are supplied.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "<Ausstehend>")]
    public sealed class PRE_DuplicateIndexInTableAsInfoMessage : EvidenceMessage {
        /// <summary>
        /// Single-pin form: the position's X and Y become one back-reference whose kind is null.
        /// </summary>
        public PRE_DuplicateIndexInTableAsInfoMessage(string Table, ushort Index, Position<uint> pinPosition) :
            base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_DuplicateIndexInTableAsInfo, false) {

            // Parameter names come from nameof, so they are "Table" and "Index"; an index of 7 is
            // stored as the string "7".
            this.AddParameter(nameof(Table), Table.ToString());
            this.AddParameter(nameof(Index), Index.ToString());

            this.Table = Table;
            this.Index = Index;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "There are more than one entries in the table {0} with index {1}, same values but different comment";
        }

        /// <summary>
        /// List form: each tuple is copied as given, its kind included.
        /// </summary>
        public PRE_DuplicateIndexInTableAsInfoMessage(string Table, ushort Index, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions) :
            base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_DuplicateIndexInTableAsInfo, false) {

            this.AddParameter(nameof(Table), Table.ToString());
            this.AddParameter(nameof(Index), Index.ToString());

            this.Table = Table;
            this.Index = Index;

            if(pinPositions != null) {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            } else {
                // A null list leaves the back-reference pins empty rather than adding any.
                this.BackReferencePins.PinPositions.Clear();
            }

            this.DevelopmentMessage = "There are more than one entries in the table {0} with index {1}, same values but different comment";
        }

        /// <summary>
        /// Set only by the constructors, so this always equals the table name passed in.
        /// </summary>
        public string Table { get; private set; }
        public ushort Index { get; private set; }
    }
}
