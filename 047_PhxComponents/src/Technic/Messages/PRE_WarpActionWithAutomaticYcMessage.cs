/*
 * Builds a precondition-check evidence message reporting a warp movement that has no defined Fdf
 * type. It passes true as the third base argument, like the other warp messages. Each constructor
 * stores the fixed German development text and the wrapped context, then records selection queries
 * and pin positions as back-references. The overloads differ only in whether they take one query
 * or many, and whether pins arrive as an optional Position, a required Position or a nullable
 * tuple sequence.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_WarpActionWithAutomaticYcMessage : EvidenceMessage
    {
        public PRE_WarpActionWithAutomaticYcMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpActionWithAutomaticYc, true)
        {
            // A pin given as a Position always gets null as its control kind.
            if (pinPosition != null) this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Kett-Bewegung ohne definierten Fdf-Typ gefunden.";
            Context = new(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public PRE_WarpActionWithAutomaticYcMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpActionWithAutomaticYc, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Kett-Bewegung ohne definierten Fdf-Typ gefunden.";
            Context = new(context);

            // Adds every query, in the order the sequence yields them.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        public PRE_WarpActionWithAutomaticYcMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? CtlTopIdx, uint UntIdx, ControlDataKind? CtlKind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpActionWithAutomaticYc, true)
        {
            DevelopmentMessage = "Kett-Bewegung ohne definierten Fdf-Typ gefunden.";
            Context = new(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Keeps the tuples' control kinds. Null empties the list.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();
        }
    }
}
