/*
 * Builds a preconditions-check message saying that 'Devore 1 systemig' allows no YPI in the
 * control column. All three constructors call EvidenceMessage with the PRE kind, this check's kind
 * and false, then set the same German text and wrap the caller's context. They also record the
 * selection queries and pin positions that tie the message to places in the pattern. One overload
 * takes a single query and an optional Position. Another takes a query sequence and one Position.
 * The third takes a query sequence and a sequence of pin tuples.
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
    public sealed class PRE_Devore1SysYpiInControlColumnNotAllowedMessage : EvidenceMessage
    {
        #region Constructor

        public PRE_Devore1SysYpiInControlColumnNotAllowedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysYpiInControlColumnNotAllowed, false)
        {
            // A null position is skipped, so no pin refers back to the pattern for this case.
            if ( pinPosition != null ) {
                // Pin tuples carry X, Y and an optional control data kind. Here that kind is
                // always null, so a position (5, 2) becomes (5, 2, null).
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }
            DevelopmentMessage = "Bei 'Devore 1 systemig' ist kein YPI in der Steuerspalte erlaubt.";

            Context = new(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_Devore1SysYpiInControlColumnNotAllowedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysYpiInControlColumnNotAllowed, false)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            DevelopmentMessage = "Bei 'Devore 1 systemig' ist kein YPI in der Steuerspalte erlaubt.";

            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_Devore1SysYpiInControlColumnNotAllowedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysYpiInControlColumnNotAllowed, false)
        {
            DevelopmentMessage = "Bei 'Devore 1 systemig' ist kein YPI in der Steuerspalte erlaubt.";

            Context = new(context);

            // The Add method group is handed to ForEach, so each query in the sequence is appended
            // in order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // If pinPositions is null the pin list is cleared. Otherwise each tuple is appended
            // unchanged.
            if ( pinPositions != null ) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); } else { BackReferencePins.PinPositions.Clear(); }
        }

        #endregion
    }
}
