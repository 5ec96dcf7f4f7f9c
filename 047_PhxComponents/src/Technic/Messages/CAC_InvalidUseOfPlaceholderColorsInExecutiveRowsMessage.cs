/*
 * Builds the evidence message for an executing area that uses placeholder colors which do not also
 * appear as search colors, and records the selections and pins it refers to. All constructors pass
 * the CAC kind, this check kind and true to the base, set the same development text and wrap the
 * context. They vary only in whether they receive one query or a list, and an optional pin, a
 * required pin or a list of pin tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_InvalidUseOfPlaceholderColorsInExecutiveRowsMessage : EvidenceMessage
    {
        /// <summary>
        /// If pinPosition is null, no pin is recorded but the single query is still added, so the
        /// message can refer to a selection without a position.
        /// </summary>
        public CAC_InvalidUseOfPlaceholderColorsInExecutiveRowsMessage(object context, string selectionQuery, Position<uint>? pinPosition) 
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidUseOfPlaceholderColorsInExecutiveRows, true)
        {
            if (pinPosition != null) 
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Im ausführenden Bereich dürfen nur Platzhalterfarben verwendet werden, die auch als Suchfarbe vorkommen.";
                
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Adds exactly one pin, so X 0, Y 12 becomes (0, 12, null). It then adds every query from
        /// the list in order.
        /// </summary>
        public CAC_InvalidUseOfPlaceholderColorsInExecutiveRowsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidUseOfPlaceholderColorsInExecutiveRows, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Im ausführenden Bereich dürfen nur Platzhalterfarben verwendet werden, die auch als Suchfarbe vorkommen.";
                
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        
        public CAC_InvalidUseOfPlaceholderColorsInExecutiveRowsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidUseOfPlaceholderColorsInExecutiveRows, true)
        {
            DevelopmentMessage = "Im ausführenden Bereich dürfen nur Platzhalterfarben verwendet werden, die auch als Suchfarbe vorkommen.";
                
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
                        
            // A null list empties the pin collection; otherwise each tuple is appended as is.
            if (pinPositions != null)
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            else    
                BackReferencePins.PinPositions.Clear();
        }
    }
}
