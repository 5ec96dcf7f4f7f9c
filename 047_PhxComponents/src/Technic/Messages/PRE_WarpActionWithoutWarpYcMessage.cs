/*
 * Builds a precondition-check evidence message reporting a warp movement without a permitted warp
 * yarn carrier. Its constructors pass the message kind and true to the base, set the German
 * development text and wrap the context. They then record the triggering selection queries and pin
 * positions as back-references. Callers choose among one query with an optional pin, a query list
 * with a single pin, or a query list with pin tuples that may be null.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_WarpActionWithoutWarpYcMessage : EvidenceMessage
    {
        public PRE_WarpActionWithoutWarpYcMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpActionWithoutWarpYc, true)
        {
            // For example, pin (0, 2) is stored as (0, 2, null). With no pin, nothing is stored.
            if (pinPosition != null) this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Kett-Bewegung ohne zulässigen Kett-Fadenführer gefunden";
            Context = new(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public PRE_WarpActionWithoutWarpYcMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpActionWithoutWarpYc, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Kett-Bewegung ohne zulässigen Kett-Fadenführer gefunden";
            Context = new(context);

            // Appends each query to the state-selection back-references.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        public PRE_WarpActionWithoutWarpYcMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? CtlTopIdx, uint UntIdx, ControlDataKind? CtlKind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpActionWithoutWarpYc, true)
        {
            DevelopmentMessage = "Kett-Bewegung ohne zulässigen Kett-Fadenführer gefunden";
            Context = new(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // When no tuples are supplied, the list is cleared rather than left unchanged.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();
        }
    }
}
