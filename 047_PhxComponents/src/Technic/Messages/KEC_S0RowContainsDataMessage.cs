/*
 * Builds the KEC evidence message for an S0 row that holds knitting or transfer data. Each
 * constructor passes the same kind pair and true to the base, then sets the German development
 * text, the context wrapper and the back-reference queries and pins. Only the shape of the query
 * and pin arguments changes between the three forms.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_S0RowContainsDataMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Passing null for pinPosition records the query without any pin.
        /// </summary>
        public KEC_S0RowContainsDataMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_S0RowContainsData, true)
        {
            if (pinPosition.HasValue)
            {
                // Only the coordinates are taken from the position and control data stays default;
                // X 5, Y 1 becomes (5, 1, default).
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            DevelopmentMessage = $"S0-Reihen dürfen keine Strick- und Umhängedaten enthalten!";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Always one pin, plus every query from the sequence.
        /// </summary>
        public KEC_S0RowContainsDataMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_S0RowContainsData, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            DevelopmentMessage = $"S0-Reihen dürfen keine Strick- und Umhängedaten enthalten!";

            Context = new(context);
            // Queries keep the order in which the sequence yields them.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pin tuples pass through unchanged, keeping any null x or control-data value.
        /// </summary>
        public KEC_S0RowContainsDataMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_S0RowContainsData, true)
        {
            DevelopmentMessage = $"S0-Reihen dürfen keine Strick- und Umhängedaten enthalten!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null pin sequence leaves the list empty.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
