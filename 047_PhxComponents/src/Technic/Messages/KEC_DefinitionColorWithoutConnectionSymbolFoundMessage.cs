/*
 * Builds the KEC evidence message for a definition color that has no connection attribute, and
 * records where the finding points back to. All three constructors pass the same kind pair and the
 * flag true to the EvidenceMessage base, set the fixed German development text and wrap the
 * caller's context. They differ only in how many selection queries and pin positions they record.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_DefinitionColorWithoutConnectionSymbolFoundMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Single-query form. The pin is optional: a null position adds no pin, and the query is
        /// still recorded.
        /// </summary>
        public KEC_DefinitionColorWithoutConnectionSymbolFoundMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DefinitionColorWithoutConnectionSymbolFound, true)
        {
            if (pinPosition.HasValue)
            {
                // Widens the position into the (x, y, control data) tuple that the pin list holds,
                // leaving control data at its default; a position of X 4, Y 9 is stored as (4, 9,
                // default).
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            DevelopmentMessage = $"Es wurde eine Definitionsfarbe ohne Anschluss-Attribut gefunden.";

            Context = new(context);
            // Exactly one selection query is appended in this form.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Several queries but exactly one pin, which here is not nullable and is always added.
        /// </summary>
        public KEC_DefinitionColorWithoutConnectionSymbolFoundMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DefinitionColorWithoutConnectionSymbolFound, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            DevelopmentMessage = $"Es wurde eine Definitionsfarbe ohne Anschluss-Attribut gefunden.";

            Context = new(context);
            // Appends each query from the sequence in enumeration order; an empty sequence records
            // no query.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Takes pins already in tuple form, so x may be null and control data may be set; these
        /// values are stored as given, not rebuilt.
        /// </summary>
        public KEC_DefinitionColorWithoutConnectionSymbolFoundMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_DefinitionColorWithoutConnectionSymbolFound, true)
        {
            DevelopmentMessage = $"Es wurde eine Definitionsfarbe ohne Anschluss-Attribut gefunden.";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null pin sequence empties the pin list instead of throwing, so the message
                // carries no pins.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
