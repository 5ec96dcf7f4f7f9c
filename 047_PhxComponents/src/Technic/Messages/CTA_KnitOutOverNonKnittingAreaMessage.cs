/*
 * Builds a CTA evidence message saying that a yarn carrier passes outside the form area while
 * knitting out, in a given row. The three constructors record the same base kind, parameters,
 * properties and development text. They differ only in back references: an optional single pin
 * with one query, a required pin with a query list, or a pin list with a query list. The context
 * is kept through a weak reference.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CTA_KnitOutOverNonKnittingAreaMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition means no pin from this overload. The single selection query is always
        /// added.
        /// </summary>
        public CTA_KnitOutOverNonKnittingAreaMessage(string YarnCarrierName
                                                     , int Row
                                                     , object context
                                                     , string selectionQuery
                                                     , Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind
                   .CTA_KnitOutOverNonKnittingArea
                   , false)
        {
            // The registration order YarnCarrierName, Row matches {0} and {1}. For example,
            // carrier "2" in Row 15 lines up as "2" and "15". A null name throws here through
            // ToString.
            this.AddParameter(nameof(YarnCarrierName), YarnCarrierName.ToString());
            this.AddParameter(nameof(Row), Row.ToString());

            this.YarnCarrierName = YarnCarrierName;
            this.Row = Row;

            // Backreference.
            if (pinPosition != null)
            {
                // The single pin is added with a null kind.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, kind: null));
            }

            this.DevelopmentMessage
                = "Yarn Carrier {0} passes an outside form Area during Knit out in Row {1}";

            // The message holds the context weakly, so the context can be collected first. A later
            // TryGetTarget then returns false.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The position is required, so exactly one pin is always added, followed by every query
        /// from the list.
        /// </summary>
        public CTA_KnitOutOverNonKnittingAreaMessage(string YarnCarrierName
                                                     , int Row
                                                     , object context
                                                     , IEnumerable<string> selectionQueryList
                                                     , Position<uint> pinPosition)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind
                   .CTA_KnitOutOverNonKnittingArea
                   , false)
        {
            this.AddParameter(nameof(YarnCarrierName), YarnCarrierName.ToString());
            this.AddParameter(nameof(Row), Row.ToString());

            this.YarnCarrierName = YarnCarrierName;
            this.Row = Row;

            // Backreference.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, kind: null));

            this.DevelopmentMessage
                = "Yarn Carrier {0} passes an outside form Area during Knit out in Row {1}";

            this.Context = new System.WeakReference<object>(context);
            // Each query is passed to SelectionQueries.Add through the ForEach extension.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// This overload takes tuples, so each pin keeps whatever kind the caller set.
        /// </summary>
        public CTA_KnitOutOverNonKnittingAreaMessage(string YarnCarrierName
                                                     , int Row
                                                     , object context
                                                     , IEnumerable<string> selectionQueryList
                                             , IEnumerable<(uint? X, uint Y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind
                   .CTA_KnitOutOverNonKnittingArea
                   , false)
        {
            this.AddParameter(nameof(YarnCarrierName), YarnCarrierName.ToString());
            this.AddParameter(nameof(Row), Row.ToString());

            this.YarnCarrierName = YarnCarrierName;
            this.Row = Row;

            this.DevelopmentMessage
                = "Yarn Carrier {0} passes an outside form Area during Knit out in Row {1}";

            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // If no pin list is given, the collection is cleared so that no pins remain. Otherwise
            // every tuple is added as it comes.
            if (pinPositions != null)
            {
                // Backreference.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
        /// <summary>
        /// These properties are assigned only here and keep the raw values, while the parameters
        /// keep their strings.
        /// </summary>
        public string YarnCarrierName { get; private set; }
        public int Row { get; private set; }
    }
}
