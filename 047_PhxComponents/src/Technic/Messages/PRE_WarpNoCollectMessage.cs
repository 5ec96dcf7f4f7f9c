/*
 * Builds a preconditions-check message saying that system S1 did not collect every needle that
 * system S3 pushed out before the warp action. It is sent to EvidenceMessage as a PRE message with
 * this check's kind and true as the third argument. All three constructors set the same German
 * text and wrap the caller's context object. They then fill the back-reference lists of selection
 * queries and pin positions. Those entries locate the states and pins the message refers to.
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
    public sealed class PRE_WarpNoCollectMessage : EvidenceMessage
    {
        #region Constructor

        public PRE_WarpNoCollectMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpNoCollect, true)
        {
            // With a null position no pin is added, and the message refers only to its selection
            // query.
            if ( pinPosition != null ) {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }
            DevelopmentMessage = "Im System S1 müssen alle Nadeln eingesammelt werden, die mit System S3 vor der Kett-Aktion ausgetrieben wurden.";

            Context = new(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_WarpNoCollectMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpNoCollect, true)
        {
            // One Position is converted into a single tuple with a null control data kind; for
            // example (10, 1) becomes (10, 1, null).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            DevelopmentMessage = "Im System S1 müssen alle Nadeln eingesammelt werden, die mit System S3 vor der Kett-Aktion ausgetrieben wurden.";

            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_WarpNoCollectMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpNoCollect, true)
        {
            DevelopmentMessage = "Im System S1 müssen alle Nadeln eingesammelt werden, die mit System S3 vor der Kett-Aktion ausgetrieben wurden.";

            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Pin tuples are appended as passed, so X may stay null. Passing null instead of a
            // sequence clears the pin list.
            if ( pinPositions != null ) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); } else { BackReferencePins.PinPositions.Clear(); }
        }

        #endregion
    }
}
