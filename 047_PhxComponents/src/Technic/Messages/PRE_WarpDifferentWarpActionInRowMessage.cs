/*
 * Builds a preconditions-check message saying that one row holds different warp actions. Each
 * constructor calls EvidenceMessage with the PRE kind, this check's kind and true as the third
 * argument. Each then sets the same German development text and wraps the caller's context object.
 * Selection queries and pin positions are stored as back-references so the message can be tied to
 * states and pins in the pattern. The overloads differ only in whether one query or several are
 * passed, and in whether pins come as an optional Position, one Position or a tuple sequence.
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
    public sealed class PRE_WarpDifferentWarpActionInRowMessage : EvidenceMessage
    {
        #region Constructor

        public PRE_WarpDifferentWarpActionInRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpDifferentWarpActionInRow, true)
        {
            // When no position is given, only the selection query locates the problem.
            if ( pinPosition != null ) {
                // The position is stored with a null control data kind, so (4, 9) becomes (4, 9,
                // null).
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }
            DevelopmentMessage = "Unterschiedliche Kett-Aktionen in einer Reihe gefunden.";

            Context = new(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_WarpDifferentWarpActionInRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpDifferentWarpActionInRow, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            DevelopmentMessage = "Unterschiedliche Kett-Aktionen in einer Reihe gefunden.";

            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_WarpDifferentWarpActionInRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpDifferentWarpActionInRow, true)
        {
            DevelopmentMessage = "Unterschiedliche Kett-Aktionen in einer Reihe gefunden.";

            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pin list. Otherwise each tuple, including a null X, is
            // appended unchanged.
            if ( pinPositions != null ) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); } else { BackReferencePins.PinPositions.Clear(); }
        }

        #endregion
    }
}
