/*
 * Creates the KEC evidence message stating that an S0 row lacks a carriage direction. Each
 * constructor gives the base the same kind pair and true, and stores the German development text
 * and the context wrapper. They differ only in how the selection queries and pin positions are
 * supplied.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_NoCarriageDirInS0RowMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// The single pin is optional here; null records the query alone.
        /// </summary>
        public KEC_NoCarriageDirInS0RowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoCarriageDirInS0Row, true)
        {
            if (pinPosition.HasValue)
            {
                // Builds an (x, y, default) tuple, so a position of X 0, Y 4 is stored as (0, 4,
                // default) with no control data.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, default));
            }
            DevelopmentMessage = $"S0-Reihen benötigen eine Schlittenrichtung!";

            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// A pin is required, and exactly one is added.
        /// </summary>
        public KEC_NoCarriageDirInS0RowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoCarriageDirInS0Row, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            DevelopmentMessage = $"S0-Reihen benötigen eine Schlittenrichtung!";

            Context = new(context);
            // Each query is appended in enumeration order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Tuples are copied in as given, including a null x.
        /// </summary>
        public KEC_NoCarriageDirInS0RowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
            : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoCarriageDirInS0Row, true)
        {
            DevelopmentMessage = $"S0-Reihen benötigen eine Schlittenrichtung!";

            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null pin sequence empties the pin list rather than failing.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
