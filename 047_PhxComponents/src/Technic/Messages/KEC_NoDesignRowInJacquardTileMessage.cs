/*
 * Builds a KEC evidence message reporting a jacquard tile whose control column holds no design
 * row. Every constructor hands the base class the same check kind and true, sets the same
 * development text, wraps the context in a weak reference, and adds selection queries and pins to
 * the back-reference lists. The three overloads differ in accepting a single query with an
 * optional pin, a query list with one pin, or a query list with pin tuples that may carry a data
 * kind.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>Beschreibt einen Fehler, der Jacquardkachel ohne Designreihe.</summary>
    public sealed class KEC_NoDesignRowInJacquardTileMessage : EvidenceMessage
    {
        /// <summary>Konstruktor.</summary>
        /// <param name="context">Kontext.</param>
        /// <param name="selectionQuery">Selektionsabfrage.</param>
        public KEC_NoDesignRowInJacquardTileMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoDesignRowInJacquardTile, true)
        {
            // A null position skips the pin. Otherwise, for example X 5, Y 2, the tuple (5, 2,
            // null) is added.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = "Kachel ohne Designreihe in der Steuerspalte gefunden!";
            // A weak reference is used so that the message does not extend the lifetime of the
            // context object.
            Context = new System.WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>Konstruktor.</summary>
        /// <param name="context">Kontext.</param>
        /// <param name="selectionQueryList">Selektionsabfrageliste.</param>
        public KEC_NoDesignRowInJacquardTileMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoDesignRowInJacquardTile, true)
        {
            // This overload always adds one pin, leaving its data kind null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Kachel ohne Designreihe in der Steuerspalte gefunden!";
            Context = new System.WeakReference<object>(context);
            // Each query of the list is added to the selection back-references in the order it is
            // enumerated.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>Konstruktor.</summary>
        /// <param name="context">Kontext.</param>
        /// <param name="selectionQueryList">Selektionsabfrageliste.</param>
        public KEC_NoDesignRowInJacquardTileMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? DataKind)> pinPositions) : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoDesignRowInJacquardTile, true)
        {
            DevelopmentMessage = "Kachel ohne Designreihe in der Steuerspalte gefunden!";
            Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Given tuples keep their data kind, which may differ from the null used by the other
            // overloads. A null sequence leaves the pin list cleared.
            if (pinPositions != null) pinPositions.ForEach(_ => BackReferencePins.PinPositions.Add(_));
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
