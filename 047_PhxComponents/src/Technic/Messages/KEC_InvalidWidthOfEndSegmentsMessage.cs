/*
 * Builds the evidence message for end segments that share the same width, which the development
 * text says is not allowed. Each of the three constructors passes this check kind and a true flag
 * to the base. Each sets the German text, keeps the context through a weak reference, and records
 * selection queries and pins. The constructors differ only in whether they take one query or a
 * list, and whether the pins come as an optional position, a required position or ready tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_InvalidWidthOfEndSegmentsMessage : EvidenceMessage
    {
        public KEC_InvalidWidthOfEndSegmentsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidWidthOfEndSegments, true)
        {
            // A null position adds no pin. X 1, Y 30 adds (1, 30, null) with no control data kind.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "End-Segmente dürfen nicht dieselbe Breite haben";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KEC_InvalidWidthOfEndSegmentsMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)

            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidWidthOfEndSegments, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "End-Segmente dürfen nicht dieselbe Breite haben";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// This is the only constructor here that can set a control data kind or an empty TlNumber,
        /// because callers pass whole tuples.
        /// </summary>
        public KEC_InvalidWidthOfEndSegmentsMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? TlNumber, uint Position, ControlDataKind? ControlDataKind)>? pinPositions)

            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidWidthOfEndSegments, true)
        {
            DevelopmentMessage = "End-Segmente dürfen nicht dieselbe Breite haben";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence clears the pins, and an empty one adds none.
            if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
