/*
 * Builds a preconditions-check message saying that a 'Devore 1 systemig' pattern must use plating
 * colors. It is raised with the PRE evidence kind and a false flag for EvidenceMessage. Every
 * constructor sets the same German development text and wraps the caller's context in a new
 * Context instance. Each one also fills two back-reference lists, selection queries and pin
 * positions, which locate the offending states and pins. The three overloads take a single query
 * with an optional pin, several queries with one pin, or several queries with a sequence of pin
 * tuples.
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
    public sealed class PRE_Devore1SysUseOnlyPlatingColorsMessage : EvidenceMessage
    {
        #region Constructor

        public PRE_Devore1SysUseOnlyPlatingColorsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysUseOnlyPlatingColors, false)
        {
            // Without a position the pin list is left as the base constructor set it.
            if ( pinPosition != null ) {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }
            DevelopmentMessage = "Bei 'Devore 1 systemig' müssen Plattierfarben verwendet werden.";

            Context = new(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_Devore1SysUseOnlyPlatingColorsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysUseOnlyPlatingColors, false)
        {
            // This overload requires a position, so exactly one pin tuple, with a null control
            // data kind, is added here.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            DevelopmentMessage = "Bei 'Devore 1 systemig' müssen Plattierfarben verwendet werden.";

            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_Devore1SysUseOnlyPlatingColorsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysUseOnlyPlatingColors, false)
        {
            DevelopmentMessage = "Bei 'Devore 1 systemig' müssen Plattierfarben verwendet werden.";

            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null pinPositions clears the pin list. A non-null one appends each tuple as given,
            // including a nullable X.
            if ( pinPositions != null ) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); } else { BackReferencePins.PinPositions.Clear(); }
        }

        #endregion
    }
}
