/*
 * Builds a KEC evidence message for connection sequences that are nested in a way that is not
 * allowed. All three constructors pass the same check kind and true to the base class, set the
 * same fixed development text, hold the context only weakly, and fill the back-reference lists of
 * selection queries and pins. They differ only in the input: one query with an optional pin,
 * several queries with one pin, or several queries with a list of pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>Beschreibt einen Fehler durch unzulässige Verschachtelung von Anschlusssequenzen.</summary>
    public sealed class KEC_ConnectionPointWrongNestingMessage : EvidenceMessage
    {
        /// <summary>Konstruktor.</summary>
        /// <param name="context">Kontext.</param>
        /// <param name="selectionQuery">Selektionsabfrage.</param>
        public KEC_ConnectionPointWrongNestingMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointWrongNesting, true)
        {
            // With no pin position, no pin is added. A given position such as X 3, Y 7 is stored
            // as the tuple (3, 7, null), which carries no control data kind.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Unzulässige Verschachtelung von Anschlusssequenzen!";
            // A weak reference lets the context be garbage collected while this message lives on,
            // so readers must check that the target is still available.
            Context = new System.WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>Konstruktor.</summary>
        /// <param name="context">Kontext.</param>
        /// <param name="selectionQueryList">Selektionsabfrageliste.</param>
        public KEC_ConnectionPointWrongNestingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointWrongNesting, true)
        {
            // The pin is not nullable here, so this constructor always adds one pin with a null
            // data kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Unzulässige Verschachtelung von Anschlusssequenzen!";
            Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>Konstruktor.</summary>
        /// <param name="context">Kontext.</param>
        /// <param name="selectionQueryList">Selektionsabfrageliste.</param>
        public KEC_ConnectionPointWrongNestingMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? DataKind)> pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ConnectionPointWrongNesting, true)
        {
            DevelopmentMessage = "Unzulässige Verschachtelung von Anschlusssequenzen!";
            Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples are added as given, with their nullable X and data kind. A null sequence
            // instead empties the pin list.
            if (pinPositions != null) pinPositions.ForEach(_ => BackReferencePins.PinPositions.Add(_));
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
