/*
 * Builds a KEC evidence message for a symbol in the search row of a multiple widening that is not
 * allowed. The fixed text says that only the widening by one needle is accepted. Each constructor
 * gives the base class the same check kind and true, stores the context as a weak reference, and
 * records selection queries and pin positions as back-references. The overloads take one query
 * with an optional pin, a query list with one required pin, or a query list with ready-made pin
 * tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>Beschreibt einen Fehler durch ein unzulässiges Symbol in der Suchreihe einer Mehrfachzunahme.</summary>
    public sealed class KEC_MultiWideningWrongSymbolInSearchRowMessage : EvidenceMessage
    {
        /// <summary>Konstruktor.</summary>
        /// <param name="context">Kontext.</param>
        /// <param name="selectionQuery">Selektionsabfrage.</param>
        public KEC_MultiWideningWrongSymbolInSearchRowMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MultiWideningWrongSymbolInSearchRow, true)
        {
            // The pin is recorded only when a position is supplied. Its Y goes in unchanged, its X
            // becomes the nullable X of the tuple, and the data kind is left null.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Unzulässiges Symbol in Suchreihe. Es ist nur 'Zunahme um 1 Nadel' zulässig!";
            // Only a weak reference is kept, so the message does not keep the context alive. Code
            // that later reads it must handle a collected target.
            Context = new System.WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>Konstruktor.</summary>
        /// <param name="context">Kontext.</param>
        /// <param name="selectionQueryList">Selektionsabfrageliste.</param>
        public KEC_MultiWideningWrongSymbolInSearchRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MultiWideningWrongSymbolInSearchRow, true)
        {
            // Unlike the first overload, this one always adds a pin, because the position is a
            // plain struct value.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Unzulässiges Symbol in Suchreihe. Es ist nur 'Zunahme um 1 Nadel' zulässig!";
            Context = new System.WeakReference<object>(context);
            // Every query in the list is appended in enumeration order to the selection
            // back-references.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>Konstruktor.</summary>
        /// <param name="context">Kontext.</param>
        /// <param name="selectionQueryList">Selektionsabfrageliste.</param>
        public KEC_MultiWideningWrongSymbolInSearchRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? DataKind)> pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MultiWideningWrongSymbolInSearchRow, true)
        {
            DevelopmentMessage = "Unzulässiges Symbol in Suchreihe. Es ist nur 'Zunahme um 1 Nadel' zulässig!";
            Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A non-null sequence appends each tuple with its own data kind. A null sequence
            // clears the pin list, so the message then points at no pin.
            if (pinPositions != null) pinPositions.ForEach(_ => BackReferencePins.PinPositions.Add(_));
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
