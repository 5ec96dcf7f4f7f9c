/*
 * Builds a CTA evidence message that reports two yarn carriers colliding in one row, and records
 * where that collision can be found. All three constructors set the same base kind, named
 * parameters, properties and development text. They differ only in how back references arrive: an
 * optional single pin with one selection query, a required pin with a query list, or a pin list
 * with a query list. The caller's context object is held only weakly.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CTA_CollisionBetweenYarnCarriersMessage : EvidenceMessage
    {
        /// <summary>
        /// The pin is nullable, so a caller without a position gets a message with no pin from this
        /// overload. Only the single selection query is recorded.
        /// </summary>
        public CTA_CollisionBetweenYarnCarriersMessage(string YC1
                                                        , string YC2
                                                        , int Row
                                                        , object context
                                                        , string selectionQuery
                                                        , Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_CollisionBetweenYarnCarriers
                   , false)
        {
            // Parameters are registered in the order YC1, YC2, Row, which matches placeholders
            // {0}, {1} and {2} of the development text. A null carrier name throws here in
            // ToString, before any property is set.
            this.AddParameter(nameof(YC1), YC1.ToString());
            this.AddParameter(nameof(YC2), YC2.ToString());
            this.AddParameter(nameof(Row), Row.ToString());

            this.YC1 = YC1;
            this.YC2 = YC2;
            this.Row = Row;

            // Backreference.
            if (pinPosition != null)
            {
                // A single pin always gets a null kind. Only the list overload can carry a kind
                // for each pin.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, kind: null));
            }

            this.DevelopmentMessage
                = "The Yarn Carriers {0} and {1} colide in Row {2}";

            // Because the reference is weak, the message does not keep the context alive. Once the
            // context is collected, TryGetTarget on it returns false.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The pin is non-nullable, so this overload always adds exactly one pin. It then adds
        /// every query from the list.
        /// </summary>
        public CTA_CollisionBetweenYarnCarriersMessage(string YC1
                                                       , string YC2
                                                       , int Row
                                                       , object context
                                                       , IEnumerable<string> selectionQueryList
                                                       , Position<uint> pinPosition)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_CollisionBetweenYarnCarriers
                   , false)
        {
            this.AddParameter(nameof(YC1), YC1.ToString());
            this.AddParameter(nameof(YC2), YC2.ToString());
            this.AddParameter(nameof(Row), Row.ToString());

            this.YC1 = YC1;
            this.YC2 = YC2;
            this.Row = Row;

            // Backreference.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, kind: null));

            this.DevelopmentMessage
                = "The Yarn Carriers {0} and {1} colide in Row {2}";

            this.Context = new System.WeakReference<object>(context);
            // Each query is handed to SelectionQueries.Add through the ForEach extension, so a
            // list of two queries yields two back-reference selections.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CTA_CollisionBetweenYarnCarriersMessage(string YC1
                                                       , string YC2
                                                       , int Row
                                                       , object context
                                                       , IEnumerable<string> selectionQueryList
                                    , IEnumerable<(uint? X, uint Y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.CTA
                   , ProcessUnitCheckYarnCarrierTrackAssignmentMessageKind.CTA_CollisionBetweenYarnCarriers
                   , false)
        {
            this.AddParameter(nameof(YC1), YC1.ToString());
            this.AddParameter(nameof(YC2), YC2.ToString());
            this.AddParameter(nameof(Row), Row.ToString());

            this.YC1 = YC1;
            this.YC2 = YC2;
            this.Row = Row;

            this.DevelopmentMessage
                = "The Yarn Carriers {0} and {1} colide in Row {2}";

            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // With a list, each tuple is added as given, kind included. With a null list, the pin
            // collection is cleared, so the message ends up with no pins.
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
        /// These properties are set only in the constructors. They keep the raw values, while the
        /// parameter list holds their string forms, such as Row 12 stored as "12".
        /// </summary>
        public string YC1 { get; private set; }
        public string YC2 { get; private set; }
        public int Row { get; private set; }
    }
}
