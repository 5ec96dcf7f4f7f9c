/*
 * Represents the evidence message for a needle action that prevents knittability, as the
 * development text states, and records where in the pattern it applies. The constructors share the
 * base call, the text and the context wrapping. The first takes an optional pin and one query, the
 * second a required pin and a query list, and the third a query list plus an optional list of pin
 * tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_InvalidNeedleActionCombinationMessage : EvidenceMessage
    {
        /// <summary>
        /// Only a present pin is stored, with its control data kind left null. A missing position
        /// still yields a message that carries its query.
        /// </summary>
        public CAC_InvalidNeedleActionCombinationMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidNeedleActionCombination, true)
        {
            if (pinPosition != null) 
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Fehlerhafte Nadelaktion verhindert die Strickbarkeit.";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        
        public CAC_InvalidNeedleActionCombinationMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidNeedleActionCombination, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Fehlerhafte Nadelaktion verhindert die Strickbarkeit.";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_InvalidNeedleActionCombinationMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidNeedleActionCombination, true)
        {
            DevelopmentMessage = "Fehlerhafte Nadelaktion verhindert die Strickbarkeit.";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Each tuple is added as given, keeping its nullable X and control data kind. On a
            // null list the pin collection is emptied.
            if (pinPositions != null)
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            else    
                BackReferencePins.PinPositions.Clear();
        }
    }
}
