/*
 * Creates a KEC evidence message of kind KEC_InvalidVisualRowEntry. The message is linked to a
 * context object, to state selection queries and to pattern pin positions. All three constructors
 * assign the same development text and wrap the context in a WeakReference, so the message does
 * not extend the context's lifetime. All three also collect queries into
 * BackReferenceStateSelections. They differ in how pins arrive: an optional single position, a
 * required single position, or a list of tuples that may carry a null X and a ControlDataKind.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_InvalidVisualRowEntryMessage : EvidenceMessage
    {
        /// <summary>
        /// Only a non-null pinPosition yields a pin entry, while the query is always added.
        /// </summary>
        public KEC_InvalidVisualRowEntryMessage(Object context, String selectionQuery, Position<UInt32>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidVisualRowEntry, true)
        {
            if(pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Such-, Wiederhol- und Attributsreihen müssen jeweils eine eigene Musterreihe sein";
            Context = new WeakReference<Object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        public KEC_InvalidVisualRowEntryMessage(Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidVisualRowEntry, true)
        {
            // The tuple built here has a null ControlDataKind because Position carries none.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Such-, Wiederhol- und Attributsreihen müssen jeweils eine eigene Musterreihe sein";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }


        public KEC_InvalidVisualRowEntryMessage(Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32? X, UInt32 Y, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidVisualRowEntry, true)
        {
            DevelopmentMessage = "Such-, Wiederhol- und Attributsreihen müssen jeweils eine eigene Musterreihe sein";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // When the pin list is null, BackReferencePins is cleared.
            if(pinPositions != null)
            {
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
