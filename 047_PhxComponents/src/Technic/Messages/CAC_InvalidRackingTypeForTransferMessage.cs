/*
 * Produces the evidence message for a wrong racking type in a transfer row, and links it to state
 * selections and pins. Unlike its sibling messages, every constructor here passes false as the
 * third base argument. The kind pair, development text and context wrapping follow the same
 * pattern, and the overloads differ only in how queries and pins come in.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_InvalidRackingTypeForTransferMessage : EvidenceMessage
    {
        public CAC_InvalidRackingTypeForTransferMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidRackingTypeForTransfer, false)
        {
            if (pinPosition != null) 
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Falsche Versatzart in Umhängereihe.";
                
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Always adds one pin tuple, so X 5, Y 2 becomes (5, 2, null). It then copies all queries
        /// from the list in enumeration order.
        /// </summary>
        public CAC_InvalidRackingTypeForTransferMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidRackingTypeForTransfer, false)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Falsche Versatzart in Umhängereihe.";
                
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        
        public CAC_InvalidRackingTypeForTransferMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidRackingTypeForTransfer, false)
        {
            DevelopmentMessage = "Falsche Versatzart in Umhängereihe.";
                
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
                        
            // A null list triggers Clear, so the message ends with an empty pin collection rather
            // than whatever it held before.
            if (pinPositions != null)
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            else    
                BackReferencePins.PinPositions.Clear();
        }
    }
}
