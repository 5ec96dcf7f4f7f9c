/*
 * Builds the PRE-kind evidence message that reports two overlapping cycles, each given as a start
 * row and an end row. Every constructor first records the four row numbers twice: as string
 * parameters through AddParameter, and as the four int properties. It then sets the development
 * text, wraps the context and fills the pin and selection-query back-reference lists. The message
 * only carries the numbers it is given; the constructors do not compare the ranges or check that
 * they really overlap.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_OverlappingCyclesMessage : Phx.Components.Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Takes one query and an optional pin; a null pinPosition records no pin. Any int is
        /// accepted, including negatives or a start row after its end row.
        /// </summary>
        public PRE_OverlappingCyclesMessage(int Cycle1FromRow, int Cycle1ToRow, int Cycle2FromRow, int Cycle2ToRow, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_OverlappingCycles, true)
        {
            // The parameters are added in the same order as the placeholders {0} to {3} in the
            // development text, so keep both in step when editing. For example, cycles 10–20 and
            // 15–25 give the parameters "10", "20", "15" and "25".
            AddParameter(nameof(Cycle1FromRow), Cycle1FromRow.ToString());
            AddParameter(nameof(Cycle1ToRow), Cycle1ToRow.ToString());
            AddParameter(nameof(Cycle2FromRow), Cycle2FromRow.ToString());
            AddParameter(nameof(Cycle2ToRow), Cycle2ToRow.ToString());
            // The constructor parameters share the property names, so this. is needed to assign
            // the properties rather than the parameters, and nameof yields the property names.
            this.Cycle1FromRow = Cycle1FromRow;
            this.Cycle1ToRow = Cycle1ToRow;
            this.Cycle2FromRow = Cycle2FromRow;
            this.Cycle2ToRow = Cycle2ToRow;
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "There is an overlapping of cycles: Cycle1 starts at row {0} and ends at row {1}, Cycle2 starts at row {2} and ends at row {3}";
            Context = new(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Takes many queries and exactly one required pin, which is added with a null kind.
        /// </summary>
        public PRE_OverlappingCyclesMessage(int Cycle1FromRow, int Cycle1ToRow, int Cycle2FromRow, int Cycle2ToRow, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_OverlappingCycles, true)
        {
            AddParameter(nameof(Cycle1FromRow), Cycle1FromRow.ToString());
            AddParameter(nameof(Cycle1ToRow), Cycle1ToRow.ToString());
            AddParameter(nameof(Cycle2FromRow), Cycle2FromRow.ToString());
            AddParameter(nameof(Cycle2ToRow), Cycle2ToRow.ToString());
            this.Cycle1FromRow = Cycle1FromRow;
            this.Cycle1ToRow = Cycle1ToRow;
            this.Cycle2FromRow = Cycle2FromRow;
            this.Cycle2ToRow = Cycle2ToRow;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "There is an overlapping of cycles: Cycle1 starts at row {0} and ends at row {1}, Cycle2 starts at row {2} and ends at row {3}";
            Context = new(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Takes a pin tuple sequence whose entries are added as given, keeping any null X and each
        /// tuple's kind.
        /// </summary>
        public PRE_OverlappingCyclesMessage(int Cycle1FromRow, int Cycle1ToRow, int Cycle2FromRow, int Cycle2ToRow, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_OverlappingCycles, true)
        {
            AddParameter(nameof(Cycle1FromRow), Cycle1FromRow.ToString());
            AddParameter(nameof(Cycle1ToRow), Cycle1ToRow.ToString());
            AddParameter(nameof(Cycle2FromRow), Cycle2FromRow.ToString());
            AddParameter(nameof(Cycle2ToRow), Cycle2ToRow.ToString());
            this.Cycle1FromRow = Cycle1FromRow;
            this.Cycle1ToRow = Cycle1ToRow;
            this.Cycle2FromRow = Cycle2FromRow;
            this.Cycle2ToRow = Cycle2ToRow;
            this.DevelopmentMessage = "There is an overlapping of cycles: Cycle1 starts at row {0} and ends at row {1}, Cycle2 starts at row {2} and ends at row {3}";
            Context = new(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(this.BackReferencePins.PinPositions.Add);
            }
            else
            {
                // When no pin sequence is given, the pin list is cleared and stays empty.
                this.BackReferencePins.PinPositions.Clear();
            }
        }


        /// <summary>
        /// The four row properties can only be set by the constructors because their setters are
        /// private.
        /// </summary>
        public int Cycle1FromRow { get; private set; }
        public int Cycle1ToRow { get; private set; }
        public int Cycle2FromRow { get; private set; }
        public int Cycle2ToRow { get; private set; }

    }
}
