/*
 * Creates a KEC evidence message of kind KEC_MultipleOccurencyOfSymbol, which marks where one
 * symbol was used more than once. Each constructor stores the context in a WeakReference, sets the
 * same development text and appends selection queries to BackReferenceStateSelections. The
 * overloads differ in their pin input: an optional single position, a required single position, or
 * a list of full pin tuples. Only a list input can give a pin a null X or a ControlDataKind.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_MultipleOccurencyOfSymbolMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition skips the pin entirely, so the message refers back only through the
        /// selection query.
        /// </summary>
        public KEC_MultipleOccurencyOfSymbolMessage(Object context, String selectionQuery, Position<UInt32>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MultipleOccurencyOfSymbol, true)
        {
            if(pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Mehrfaches Verwenden eines Symbols nicht zulässig";
            // The WeakReference means the message never keeps the context alive, so later readers
            // may find the target gone.
            Context = new WeakReference<Object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        public KEC_MultipleOccurencyOfSymbolMessage(Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MultipleOccurencyOfSymbol, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Mehrfaches Verwenden eines Symbols nicht zulässig";
            Context = new WeakReference<Object>(context);
            // Each query from the list is appended in order, with no removal of duplicates.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }


        public KEC_MultipleOccurencyOfSymbolMessage(Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32? X, UInt32 Y, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MultipleOccurencyOfSymbol, true)
        {
            DevelopmentMessage = "Mehrfaches Verwenden eines Symbols nicht zulässig";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Null pins clear BackReferencePins instead of adding entries.
            if(pinPositions != null)
            {
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
