/*
 * Builds a precondition-check evidence message saying that 'Devore 1 systemig' is allowed only on
 * a stitch and is removed from the other needle actions. Every constructor passes the same message
 * kind and a false flag to the base, sets the German development text and wraps the context. It
 * then fills the back-reference lists with the selection queries and the pin positions that
 * triggered the check. The three overloads differ only in their inputs: a single query with an
 * optional pin, a query list with one pin, or a query list with a nullable tuple sequence.
 */
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_Devore1SysOnlyStitchMessage : EvidenceMessage
    {
        public PRE_Devore1SysOnlyStitchMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysOnlyStitch, false)
        {
            // For example, pin (12, 4) is stored as (12, 4, null), and a null pin leaves the list
            // untouched.
            if (pinPosition != null) this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "'Devore 1 systemig' ist nur bei Masche erlaubt. 'Devore 1 systemig' wird bei den anderen Nadelaktionen entfernt.";
            Context = new(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public PRE_Devore1SysOnlyStitchMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysOnlyStitch, false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "'Devore 1 systemig' ist nur bei Masche erlaubt. 'Devore 1 systemig' wird bei den anderen Nadelaktionen entfernt.";
            Context = new(context);

            // Copies each query into the state-selection back-references, in order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        public PRE_Devore1SysOnlyStitchMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? CtlTopIdx, uint UntIdx, ControlDataKind? CtlKind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysOnlyStitch, false)
        {
            DevelopmentMessage = "'Devore 1 systemig' ist nur bei Masche erlaubt. 'Devore 1 systemig' wird bei den anderen Nadelaktionen entfernt.";
            Context = new(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Null means no pin back-references, so the list is cleared rather than left holding
            // earlier entries.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();
        }
    }
}
