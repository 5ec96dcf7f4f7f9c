/*
 * Builds the evidence message for a design row that holds no valid symbols, filling base-class
 * lists that point back to the faulty spot. All three constructors pass the same check kind and a
 * true flag to the base. Each sets the fixed German development text, which says the row has no
 * valid data so the knitting element cannot be inserted. Each keeps the context only through a
 * weak reference, and they differ only in how selection queries and pin positions arrive.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_DesignRowWithoutValidSymbolsMessage : EvidenceMessage
    {
        public KEC_DesignRowWithoutValidSymbolsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DesignRowWithoutValidSymbols, true)
        {
            // A null position adds no pin. A value such as X 4, Y 17 becomes the entry (4, 17,
            // null), which leaves the control data kind empty.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Design-Reihe enthält keine gültigen Daten. Das Strickelement kann nicht eingesetzt werden.";
            // The weak reference does not keep the context alive, so anything that reads Context
            // later must allow for a collected target.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KEC_DesignRowWithoutValidSymbolsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DesignRowWithoutValidSymbols, true)
        {
            // Position<uint> is not nullable here, so this constructor always adds exactly one
            // pin.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Design-Reihe enthält keine gültigen Daten. Das Strickelement kann nicht eingesetzt werden.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public KEC_DesignRowWithoutValidSymbolsMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? TlNumber, uint Position, ControlDataKind? ControlDataKind)>? pinPositions)

            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DesignRowWithoutValidSymbols, true)
        {
            DevelopmentMessage = "Design-Reihe enthält keine gültigen Daten. Das Strickelement kann nicht eingesetzt werden.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence empties the pin list instead of adding to it. A non-null but empty
            // sequence adds nothing and leaves the list as it was.
            if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
