/*
 * Defines the evidence message for a search row that uses more than one placeholder color per
 * color segment, and links it to state selections and pin positions. The constructors share the
 * base call with the CAC kind, this check kind and true, the fixed development text and the
 * context wrapping. They differ only in how queries and pins are passed.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_InvalidUseOfPlaceholderColorsInSearchRowMessage : EvidenceMessage
    {
        /// <summary>
        /// A present pin is stored as its X and Y with a null control data kind, and a null one
        /// adds nothing. The given query is always added.
        /// </summary>
        public CAC_InvalidUseOfPlaceholderColorsInSearchRowMessage(object context, string selectionQuery, Position<uint>? pinPosition) 
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidUseOfPlaceholderColorsInSearchRow, true)
        {
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "In der Suchreihe darf pro Farbsegment nur eine Platzhalterfarbe verwendet werden.";
                
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The pin is mandatory here, so one tuple is always added, followed by every query of the
        /// list in enumeration order.
        /// </summary>
        public CAC_InvalidUseOfPlaceholderColorsInSearchRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidUseOfPlaceholderColorsInSearchRow, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "In der Suchreihe darf pro Farbsegment nur eine Platzhalterfarbe verwendet werden.";
                
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_InvalidUseOfPlaceholderColorsInSearchRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidUseOfPlaceholderColorsInSearchRow, true)
        {
            DevelopmentMessage = "In der Suchreihe darf pro Farbsegment nur eine Platzhalterfarbe verwendet werden.";
                
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Tuples keep their nullable X and control data kind as given, and a null list clears
            // the pin collection.
            if (pinPositions != null)
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            else    
                BackReferencePins.PinPositions.Clear();
        }
    }
}
