/*
 * Builds the evidence message for empty positions in the color columns of used segments, and
 * records the state selections and pins it points back to. Each of the three constructors passes
 * the same kind pair and true to the base, sets the same development text and wraps the context
 * object. They differ only in how selection queries and pin positions are supplied.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_EmptyPositionsInColorColumnsMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition leaves the pin list untouched, but the single query is still stored.
        /// A pin at X 3, Y 7 becomes the tuple (3, 7, null).
        /// </summary>
        public CAC_EmptyPositionsInColorColumnsMessage(object context, string selectionQuery, Position<uint>? pinPosition) 
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_EmptyPositionsInColorColumns, true)
        {
            if (pinPosition != null) 
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Leere Positionen in Farbspalten von verwendeten Segmenten sind nicht zulässig.";
                
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_EmptyPositionsInColorColumnsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_EmptyPositionsInColorColumns, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Leere Positionen in Farbspalten von verwendeten Segmenten sind nicht zulässig.";
                
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        
        /// <summary>
        /// Pins arrive here as ready tuples whose X and control data kind may be null, and they are
        /// stored unchanged. A null list clears the pin collection instead of adding nothing.
        /// </summary>
        public CAC_EmptyPositionsInColorColumnsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_EmptyPositionsInColorColumns, true)
        {
            DevelopmentMessage = "Leere Positionen in Farbspalten von verwendeten Segmenten sind nicht zulässig.";
                
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
                        
            if (pinPositions != null)
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            else    
                BackReferencePins.PinPositions.Clear();
        }
    }
}
