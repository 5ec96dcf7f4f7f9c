/*
 * Builds a precondition-check evidence message reporting that the width of a warp range does not
 * match the width of the warp yarn carrier. Unlike the Devore and split-stitch messages, these
 * constructors pass true as the base's third argument. Otherwise they follow the same steps: set
 * the fixed German development text, wrap the context, and record the selection queries and pin
 * positions as back-references. The three overloads accept either one query with an optional pin,
 * many queries with one pin, or many queries with a nullable tuple sequence.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_WarpActionInvalidNeedleRangeMessage : EvidenceMessage
    {
        public PRE_WarpActionInvalidNeedleRangeMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpActionInvalidNeedleRange, true)
        {
            // Converts the pin to the stored tuple shape, for example (5, 9) becomes (5, 9, null).
            // Null skips this step.
            if (pinPosition != null) this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Die Breite des Kett-Bereich stimmt nicht mit der Breite des Kett-Fadenführers überein.";
            Context = new(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public PRE_WarpActionInvalidNeedleRangeMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpActionInvalidNeedleRange, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Die Breite des Kett-Bereich stimmt nicht mit der Breite des Kett-Fadenführers überein.";
            Context = new(context);

            // Each query is added in order, and an empty sequence leaves no state-selection
            // back-references.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        public PRE_WarpActionInvalidNeedleRangeMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? CtlTopIdx, uint UntIdx, ControlDataKind? CtlKind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpActionInvalidNeedleRange, true)
        {
            DevelopmentMessage = "Die Breite des Kett-Bereich stimmt nicht mit der Breite des Kett-Fadenführers überein.";
            Context = new(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null argument clears the pin list, and non-null tuples are copied over unchanged.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();
        }
    }
}
