/*
 * Creates a PER evidence message of the Demo07 kind, for selections in the control-data area. The
 * constructors write the pin back-references, the selection queries, the Context wrapper and the
 * development text onto the EvidenceMessage base. The first overload takes one query and an
 * optional single position. The second takes a query list and a required position, and the third
 * takes a query list and complete pin tuples. Single positions always enter the pin list with a
 * null third element.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    public sealed class PER_Demo07_SelectionInControlDataAreaMessage : EvidenceMessage
    {
        /// <summary>
        /// The optional position lets a caller record a selection without any pin.
        /// </summary>
        public PER_Demo07_SelectionInControlDataAreaMessage(object context,
            string selectionQuery,
            Position<uint>? pinPosition) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo07_SelectionInControlDataArea)
        {
            if (pinPosition.HasValue)
            {
                // X and Y are copied into the tuple, and X widens to the tuple's nullable first
                // element.
                BackReferencePins.PinPositions.Add((
                    pinPosition.Value.X,
                    pinPosition.Value.Y,
                    null));
            }

            DevelopmentMessage = "NFMK-Demo 7: Selektion in den Steuerspalten (dev)";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Every call adds one (X, Y, null) pin entry, because the position parameter cannot be
        /// null.
        /// </summary>
        public PER_Demo07_SelectionInControlDataAreaMessage(object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo07_SelectionInControlDataArea)
        {
            BackReferencePins.PinPositions.Add((
                    pinPosition.X,
                    pinPosition.Y,
                    null));

            DevelopmentMessage = "NFMK-Demo 7: Selektion in den Steuerspalten (dev)";
            Context = new(context);
            // Each string from selectionQueryList becomes a separate entry in SelectionQueries, in
            // enumeration order.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PER_Demo07_SelectionInControlDataAreaMessage(object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions) : base(EvidenceMessageKind.PER,
              PatternElementRepetitionMessageKind.PER_Demo07_SelectionInControlDataArea)
        {
            DevelopmentMessage = "NFMK-Demo 7: Selektion in den Steuerspalten (dev)";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A non-null sequence is copied tuple by tuple, keeping whatever ControlDataKind each
            // tuple carries.
            if (pinPositions != null)
            {
                pinPositions.ForEach(
                    a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence empties the pin list instead of leaving it untouched.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
