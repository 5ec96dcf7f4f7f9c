/*
 * Creates the evidence message for a symbol and a needle action placed at the same position, and
 * ties it back to state selections and pin positions. All three constructors call the base with
 * the CAC kind, this check kind and true, then set the development text and the context. They vary
 * in whether they take one query or several, and one optional pin, one required pin or a tuple
 * list.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_InvalidDataEntriesMessage : EvidenceMessage
    {
        public CAC_InvalidDataEntriesMessage(object context, string selectionQuery, Position<uint>? pinPosition) 
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidDataEntries, true)
        {
            if (pinPosition != null) 
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Symbol und Nadelaktion ist an derselben Position nicht zulässig.";
                
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The pin is not nullable here, so exactly one pin is always added. Every query is copied
        /// in the order the list yields it.
        /// </summary>
        public CAC_InvalidDataEntriesMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidDataEntries, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Symbol und Nadelaktion ist an derselben Position nicht zulässig.";
                
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        
        public CAC_InvalidDataEntriesMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidDataEntries, true)
        {
            DevelopmentMessage = "Symbol und Nadelaktion ist an derselben Position nicht zulässig.";
                
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
                        
            // Clearing on null leaves the message with no pins at all, whatever the collection
            // held before.
            if (pinPositions != null)
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            else    
                BackReferencePins.PinPositions.Clear();
        }
    }
} 
