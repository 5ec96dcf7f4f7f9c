/*
 * Builds a warning evidence message saying that the given system cannot reach the clamp position
 * for a yarn carrier that, depending on how the switchable repeats are set, might be in the clamp.
 * Unlike the non-warning class for this case, it passes false to the base. The carrier is kept
 * both as the "YarnCarrier" parameter and as a property. The three constructors take the same
 * context and carrier but accept selection queries and pins in different shapes.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;

namespace Phx.Components.Technic.Messages
{
    public sealed class STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarningMessage : EvidenceMessage
    {
        public STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarningMessage(
            string YarnCarrier,
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarning,
                 false)
        {
            // The parameter is added before the text is set, and it fills the {0} placeholder. A
            // null carrier throws a NullReferenceException at ToString.
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            // Only a present position produces a pin, and that pin's ControlDataKind stays null.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            // The \n inside the text makes it two lines when displayed unformatted.
            DevelopmentMessage = "Das vorgegebene System kann die Klemmposition für Fadenführer {0} nicht erreichen. \nJe nach Stellung der schaltbaren Rapporte (ohne RS17) könnte sich dieser Fadenführer in der Klemme befinden.";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The position is required here, so the message always carries exactly one pin.
        /// </summary>
        public STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarningMessage(
            string YarnCarrier,
            object context,
            System.Collections.Generic.IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarning,
                 false)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            // X and Y are copied from the position, and the ControlDataKind slot is filled with
            // null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Das vorgegebene System kann die Klemmposition für Fadenführer {0} nicht erreichen. \nJe nach Stellung der schaltbaren Rapporte (ohne RS17) könnte sich dieser Fadenführer in der Klemme befinden.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        }

        /// <summary>
        /// Accepts prepared pin tuples, which may already carry a ControlDataKind.
        /// </summary>
        public STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarningMessage(
            string YarnCarrier,
            object context,
            System.Collections.Generic.IEnumerable<string> selectionQueryList,
            System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarning,
                 false)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            DevelopmentMessage = "Das vorgegebene System kann die Klemmposition für Fadenführer {0} nicht erreichen. \nJe nach Stellung der schaltbaren Rapporte (ohne RS17) könnte sich dieser Fadenführer in der Klemme befinden.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
            // A null sequence clears the pin list. Non-null entries, including an empty sequence,
            // are appended in enumeration order.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Mirrors the "YarnCarrier" parameter and is written only by the constructors.
        /// </summary>
        public string YarnCarrier { get; private set; }
    }
}
