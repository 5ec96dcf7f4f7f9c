/*
 * Creates the KEC evidence message for an invalid value found in the control column. Each
 * constructor calls the EvidenceMessage base with the KEC kind, this check's kind and true, then
 * sets the German development text, the context wrapper and the back references. Callers choose
 * between one query with an optional pin, a query sequence with one pin, or a query sequence with
 * a list of pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_InvalidDataInControlColumnMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// With a null pinPosition only the query is recorded; with a value, one pin is added too.
        /// </summary>
        public KEC_InvalidDataInControlColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidDataInControlColumn, true)
        {
            if (pinPosition.HasValue)
            {
                // Control data is left at its default because only the coordinates of the position
                // are copied; X 1, Y 30 becomes (1, 30, default).
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            DevelopmentMessage = $"Ungültiges Datum in Steuerspalte vorhanden! Bitte setzen Sie einen gültigen Wert.";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Here the pin is mandatory and is stored before the text and context are set.
        /// </summary>
        public KEC_InvalidDataInControlColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidDataInControlColumn, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            DevelopmentMessage = $"Ungültiges Datum in Steuerspalte vorhanden! Bitte setzen Sie einen gültigen Wert.";

            Context = new(context);
            // All queries from the sequence are appended in order; none are skipped.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins are passed through as given tuples, keeping any null x or control-data value.
        /// </summary>
        public KEC_InvalidDataInControlColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidDataInControlColumn, true)
        {
            DevelopmentMessage = $"Ungültiges Datum in Steuerspalte vorhanden! Bitte setzen Sie einen gültigen Wert.";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null pin sequence clears the list, so no pins remain on the message.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
