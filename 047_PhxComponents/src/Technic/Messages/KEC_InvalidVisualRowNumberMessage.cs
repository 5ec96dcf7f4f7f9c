/*
 * Builds a KEC evidence message of kind KEC_InvalidVisualRowNumber that records a weakly held
 * context, selection queries and pin back references. Each constructor assigns the same
 * development text and passes true to the base constructor. The first constructor takes one query
 * and an optional pin. The second takes a query list and one pin. The third takes a query list and
 * a list of pin tuples.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_InvalidVisualRowNumberMessage : EvidenceMessage
    {
        /// <summary>
        /// If pinPosition is null, no pin is recorded, and the message still holds the selection
        /// query.
        /// </summary>
        public KEC_InvalidVisualRowNumberMessage(Object context, String selectionQuery, Position<UInt32>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidVisualRowNumber, true)
        {
            if(pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Falsche Musterreihennummer gefunden";
            // Because the context is held weakly, it can be collected while this message is still
            // referenced.
            Context = new WeakReference<Object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        public KEC_InvalidVisualRowNumberMessage(Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidVisualRowNumber, true)
        {
            // Single positions become tuples whose ControlDataKind is null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Falsche Musterreihennummer gefunden";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }


        public KEC_InvalidVisualRowNumberMessage(Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32? X, UInt32 Y, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidVisualRowNumber, true)
        {
            DevelopmentMessage = "Falsche Musterreihennummer gefunden";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null pin list leaves BackReferencePins cleared, with only the queries as
            // references.
            if(pinPositions != null)
            {
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
