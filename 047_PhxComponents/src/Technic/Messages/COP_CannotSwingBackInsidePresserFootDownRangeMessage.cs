/*
 * Builds an evidence message of kind COP_CannotSwingBackInsidePresserFootDownRange. Each
 * constructor passes that same kind to the base, sets the same development text, wraps the context
 * and then records back-references to pins and state selections. The overloads differ only in how
 * these arrive: one optional pin with one query, one required pin with many queries, or many pin
 * tuples with many queries.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class COP_CannotSwingBackInsidePresserFootDownRangeMessage : EvidenceMessage
    {
        public COP_CannotSwingBackInsidePresserFootDownRangeMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_CannotSwingBackInsidePresserFootDownRange, true)
        {
            // A null pin leaves the pin list untouched, so the message carries only the selection
            // query. Otherwise the pin's X and Y fill the first two tuple slots, with no
            // ControlDataKind.
            if (pinPosition != null) 
            {
                BackReferencePins.PinPositions.Add(new (pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Der Fadenführer kollidiert beim Einschwenken mit dem Einstreifer";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        /// <summary>
        /// Here the pin is not nullable, so exactly one pin is always added.
        /// </summary>
        public COP_CannotSwingBackInsidePresserFootDownRangeMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_CannotSwingBackInsidePresserFootDownRange, true)
        {

            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            
            DevelopmentMessage = "Der Fadenführer kollidiert beim Einschwenken mit dem Einstreifer";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }
        public COP_CannotSwingBackInsidePresserFootDownRangeMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
           : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_CannotSwingBackInsidePresserFootDownRange, true)
        {
            DevelopmentMessage = "Der Fadenführer kollidiert beim Einschwenken mit dem Einstreifer";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Non-null tuples are added as given, keeping any ControlDataKind and a null first
            // slot. A null sequence instead clears the pin list, so the message ends with no pins.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a=>BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
