/*
 * Builds an evidence message saying that a yarn carrier cannot reach the clamp position with the
 * given system, a position the carrier might occupy because of its last use in a switchable
 * repeat. This class passes true to the base, while the matching warning class passes false for
 * the same situation. The carrier is stored as the "YarnCarrier" parameter and as a property.
 * Three constructors differ only in how selection queries and pins arrive.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;

namespace Phx.Components.Technic.Messages
{
    public sealed class STG_RowProcClampNotAccessibleBecauseSwitchableCycleMessage : EvidenceMessage
    {
        public STG_RowProcClampNotAccessibleBecauseSwitchableCycleMessage(
            string YarnCarrier,
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessibleBecauseSwitchableCycle,
                 true)
        {
            // Adding "YarnCarrier" first makes it fill {0} in the development text. A null carrier
            // throws a NullReferenceException at ToString before anything else in the constructor
            // is set.
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            // An absent position adds no pin, and a present one adds a pin with a null
            // ControlDataKind.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            // The embedded \n splits the development text across two lines wherever it is shown
            // verbatim.
            DevelopmentMessage = "Der Fadenführer {0} kann mit dem vorgegebenen System die Klemmposition nicht erreichen \nin der der Fadenführer wegen der letzten Verwendung in schaltbarem Rapport stehen könnte.";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// List form: one pin is always added from the required position.
        /// </summary>
        public STG_RowProcClampNotAccessibleBecauseSwitchableCycleMessage(
            string YarnCarrier,
            object context,
            System.Collections.Generic.IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessibleBecauseSwitchableCycle,
                 true)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Der Fadenführer {0} kann mit dem vorgegebenen System die Klemmposition nicht erreichen \nin der der Fadenführer wegen der letzten Verwendung in schaltbarem Rapport stehen könnte.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        }

        /// <summary>
        /// Tuple form for callers that supply whole pin entries, with an optional ControlDataKind
        /// each.
        /// </summary>
        public STG_RowProcClampNotAccessibleBecauseSwitchableCycleMessage(
            string YarnCarrier,
            object context,
            System.Collections.Generic.IEnumerable<string> selectionQueryList,
            System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessibleBecauseSwitchableCycle,
                 true)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            DevelopmentMessage = "Der Fadenführer {0} kann mit dem vorgegebenen System die Klemmposition nicht erreichen \nin der der Fadenführer wegen der letzten Verwendung in schaltbarem Rapport stehen könnte.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
            // Passing null clears any pins already in the list, whereas an empty sequence keeps
            // them.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Same value as the "YarnCarrier" parameter, set only by the constructors.
        /// </summary>
        public string YarnCarrier { get; private set; }
    }
}
