/*
 * Builds the evidence message for invalid symbols in an alternative excess width row. Three
 * constructors take a single query or a list of queries, and pins as one position, an optional
 * position or a tuple sequence. Each constructor stores the same development text and a weakly
 * held context, then adds to the inherited pin and selection-query collections.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_InvalidSymbolsInAlternativeExcessWidthRowMessage : EvidenceMessage
    {
        public CAC_InvalidSymbolsInAlternativeExcessWidthRowMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInAlternativeExcessWidthRow, true)
        {
            // A position of (12, 4) is added as pin id 12 and pin index 4 with a null control data
            // kind. A null position leaves the pins untouched.
            if (pinPosition.HasValue) { BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null)); }
            DevelopmentMessage = "Invalid symbol found in alternative excess width row!";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_InvalidSymbolsInAlternativeExcessWidthRowMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInAlternativeExcessWidthRow, true)
        {
            // The position here is not nullable, so this constructor adds exactly one pin.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Invalid symbol found in alternative excess width row!";
            Context = new WeakReference<object>(context);
            // Each query in the list is handed to the collection's Add. The list itself is not
            // stored.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_InvalidSymbolsInAlternativeExcessWidthRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pinId, uint pinIndex, Data.PatternData.State.ControlDataKind? controlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInAlternativeExcessWidthRow, true)
        {
            DevelopmentMessage = "Invalid symbol found in alternative excess width row!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pins. Otherwise each tuple is added unchanged, including
            // a null pin id or a set control data kind.
            if (pinPositions != null) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); }
            else { BackReferencePins.PinPositions.Clear(); }
        }
    }
}
