/*
 * Creates the evidence message for a symbol found at a position where it is not allowed, pointing
 * back to the selections and pins concerned. The three overloads share the base call with true,
 * the development text and the context wrapping. They differ in taking one query or a list, and an
 * optional pin, a required pin or pin tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_InvalidSymbolEntryMessage : EvidenceMessage
    {
        public CAC_InvalidSymbolEntryMessage(object context, string selectionQuery, Position<uint>? pinPosition) 
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolEntry, true)
        {
            if (pinPosition != null) 
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Symbol an unzulässiger Position gefunden.";
                
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The required pin is stored before the text and queries are set. Its control data kind
        /// slot is null because a plain position carries none.
        /// </summary>
        public CAC_InvalidSymbolEntryMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolEntry, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Symbol an unzulässiger Position gefunden.";
                
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        
        public CAC_InvalidSymbolEntryMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolEntry, true)
        {
            DevelopmentMessage = "Symbol an unzulässiger Position gefunden.";
                
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
                        
            // With a list, each tuple keeps its own control data kind; with null, the pin
            // collection is cleared.
            if (pinPositions != null)
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            else    
                BackReferencePins.PinPositions.Clear();
        }
    }
}
