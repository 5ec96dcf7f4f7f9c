/*
 * Builds the evidence message for an entry that does not fit the column's layer definition, with
 * references back to the state selections and pins involved. Every constructor calls the base with
 * the CAC kind, this check kind and true, sets the fixed development text and wraps the context
 * object. Queries arrive singly or as a list, and pins as an optional position, a required
 * position or a list of tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
     public sealed class CAC_InvalidSymbolCombinationMessage : EvidenceMessage
    {
        /// <summary>
        /// Takes one query and at most one pin. A null pinPosition skips the pin; otherwise its X
        /// and Y are stored with a null control data kind.
        /// </summary>
        public CAC_InvalidSymbolCombinationMessage(object context, string selectionQuery, Position<uint>? pinPosition) 
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolCombination, true)
        {
            if (pinPosition != null) 
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Vorgabe passt nicht zur Lagendefinition der Spalte.";
                
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_InvalidSymbolCombinationMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolCombination, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Vorgabe passt nicht zur Lagendefinition der Spalte.";
                
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_InvalidSymbolCombinationMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolCombination, true)
        {
            DevelopmentMessage = "Vorgabe passt nicht zur Lagendefinition der Spalte.";
                
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Tuples pass through unchanged, so an entry such as (null, 4, null) keeps its null X.
            // A null list empties the pin collection.
            if (pinPositions != null)
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            else    
                BackReferencePins.PinPositions.Clear();
        }
    }
}
