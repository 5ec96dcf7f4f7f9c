/*
 * Builds a preconditions-check message saying that the needles for a warp action were prepared by
 * a system other than S3. Each constructor passes the PRE kind, this check's kind and true to
 * EvidenceMessage. Each then assigns the same German text and wraps the caller's context.
 * Selection queries and pins are recorded as back-references into the pattern. The three overloads
 * accept one query with an optional Position, a query sequence with one Position, or a query
 * sequence with pin tuples.
 */
#region Using Directives

using System.Collections.Generic;

using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

#endregion


namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_WarpWrongPreparedSystemMessage : EvidenceMessage
    {
        #region Constructor

        public PRE_WarpWrongPreparedSystemMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpWrongPreparedSystem, true)
        {
            // A missing position leaves the pin list as the base constructor set it up.
            if ( pinPosition != null ) {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }
            DevelopmentMessage = "Nur mit System S3 dürfen die Nadeln für eine Kett-Aktion vorbereitet werden.";

            Context = new(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_WarpWrongPreparedSystemMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpWrongPreparedSystem, true)
        {
            // The single Position becomes one tuple with a null control data kind, so (2, 6) is
            // stored as (2, 6, null).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            DevelopmentMessage = "Nur mit System S3 dürfen die Nadeln für eine Kett-Aktion vorbereitet werden.";

            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_WarpWrongPreparedSystemMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpWrongPreparedSystem, true)
        {
            DevelopmentMessage = "Nur mit System S3 dürfen die Nadeln für eine Kett-Aktion vorbereitet werden.";

            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null tuple sequence clears the pin list. Otherwise every tuple is appended
            // unchanged.
            if ( pinPositions != null ) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); } else { BackReferencePins.PinPositions.Clear(); }
        }

        #endregion
    }
}
