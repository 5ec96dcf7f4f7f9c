/*
 * Builds a KEC evidence message of kind KEC_InvalidSymbolAmountInSearchRow that records where a
 * check found the symbol count in a row exceeded. Every constructor sets one development text and
 * keeps the context only through a WeakReference. Every constructor also appends selection queries
 * to BackReferenceStateSelections and pins to BackReferencePins. The three overloads cover: one
 * query with an optional pin, a query list with one required pin, and a query list with a list of
 * pin tuples.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_InvalidSymbolAmountInSearchRowMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition adds no pin, and the single selection query is still stored.
        /// </summary>
        public KEC_InvalidSymbolAmountInSearchRowMessage(Object context, String selectionQuery, Position<UInt32>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolAmountInSearchRow, true)
        {
            if(pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Zulässige Anzahl gleicher Symbole in einer Reihe überschritten";
            Context = new WeakReference<Object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        public KEC_InvalidSymbolAmountInSearchRowMessage(Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolAmountInSearchRow, true)
        {
            // The single pin is stored with ControlDataKind null because a Position holds only
            // coordinates.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Zulässige Anzahl gleicher Symbole in einer Reihe überschritten";
            Context = new WeakReference<Object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }


        public KEC_InvalidSymbolAmountInSearchRowMessage(Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32? X, UInt32 Y, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolAmountInSearchRow, true)
        {
            DevelopmentMessage = "Zulässige Anzahl gleicher Symbole in einer Reihe überschritten";
            Context = new WeakReference<Object>(context);
            // Queries are added first and pins second, and the two lists are independent of each
            // other.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Null pins lead to a cleared BackReferencePins rather than an added entry.
            if(pinPositions != null)
            {
                pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
            }
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
