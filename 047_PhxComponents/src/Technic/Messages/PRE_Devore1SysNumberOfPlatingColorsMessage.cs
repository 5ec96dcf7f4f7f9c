/*
 * Builds a preconditions-check message saying that a 'Devore 1 systemig' pattern uses more plating
 * colors than recommended. The stored German text sets the limit at two. Each of the three
 * constructors passes the same message kinds and a false flag to EvidenceMessage, sets that text
 * and wraps the caller's context object. Each then records where the problem lies, as state
 * selection queries plus pin positions. The constructors differ only in how many queries and pins
 * they accept.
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
    public sealed class PRE_Devore1SysNumberOfPlatingColorsMessage : EvidenceMessage
    {
        #region Constructor

        public PRE_Devore1SysNumberOfPlatingColorsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNumberOfPlatingColors, false)
        {
            // A null position adds no pin, so the message points only at its selection query.
            if ( pinPosition != null ) {
                // The position is stored as a tuple with no control data kind, so X 3, Y 7 becomes
                // (3, 7, null).
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default(ControlDataKind?)));
            }
            DevelopmentMessage = "Bei 'Devore 1 systemig' werden maximal 2 Plattierfarben empfohlen.";

            Context = new(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_Devore1SysNumberOfPlatingColorsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNumberOfPlatingColors, false)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default(ControlDataKind?)));
            DevelopmentMessage = "Bei 'Devore 1 systemig' werden maximal 2 Plattierfarben empfohlen.";

            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_Devore1SysNumberOfPlatingColorsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNumberOfPlatingColors, false)
        {
            DevelopmentMessage = "Bei 'Devore 1 systemig' werden maximal 2 Plattierfarben empfohlen.";

            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples are added as given, including ones whose X is null. A null sequence clears
            // the pin list instead of adding to it.
            if ( pinPositions != null ) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); } else { BackReferencePins.PinPositions.Clear(); }
        }

        #endregion
    }
}
