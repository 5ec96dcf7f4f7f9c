/*
 * Builds the evidence message for a region that contains no valid data, passing this check kind
 * and a true flag to the base. Each of its three constructors sets the fixed German text, holds
 * the context only weakly, and records selection queries. Pins come as an optional single
 * position, a required single position or a sequence of full tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class KEC_RegionWithoutDataMessage : EvidenceMessage
    {
        public KEC_RegionWithoutDataMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RegionWithoutData, true)
        {
            // Without a position no pin is recorded. X 3, Y 12 gives (3, 12, null).
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Region enthält keine gültigen Daten";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// One pin is always added here, with its control data kind left null.
        /// </summary>
        public KEC_RegionWithoutDataMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RegionWithoutData, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Region enthält keine gültigen Daten";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public KEC_RegionWithoutDataMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? TlNumber, uint Position, ControlDataKind? ControlDataKind)>? pinPositions)

            : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RegionWithoutData, true)
        {
            DevelopmentMessage = "Region enthält keine gültigen Daten";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence clears the pins. A non-null one adds each tuple unchanged, keeping
            // any control data kind.
            if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
