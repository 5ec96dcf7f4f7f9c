/*
 * Builds an evidence message saying that a yarn carrier cannot reach the clamp position with the
 * given system, without the switchable-repeat condition that the related classes report. It passes
 * true to the base and stores the carrier as both the "YarnCarrier" parameter and a property. The
 * three constructors wrap the context in a weak reference and fill selection queries and pins from
 * one query and an optional position, from a query list and one position, or from a query list and
 * pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class STG_RowProcClampNotAccessibleMessage : EvidenceMessage
    {
        public STG_RowProcClampNotAccessibleMessage(
            string YarnCarrier,
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessible,
                 true)
        {
            // The carrier is added as the first and only parameter, matching {0}. A null argument
            // throws a NullReferenceException at ToString.
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            // No pin is added for a null position.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Der Fadenführer {0} kann mit dem vorgegebenen System die Klemmposition nicht erreichen.";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Always records one pin, because the position parameter is not nullable.
        /// </summary>
        public STG_RowProcClampNotAccessibleMessage(
            string YarnCarrier,
            object context,
            System.Collections.Generic.IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessible,
                 true)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Der Fadenführer {0} kann mit dem vorgegebenen System die Klemmposition nicht erreichen.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        }


        /// <summary>
        /// Tuple overload: pins pass through unchanged, ControlDataKind included.
        /// </summary>
        public STG_RowProcClampNotAccessibleMessage(
            string YarnCarrier,
            object context,
            System.Collections.Generic.IEnumerable<string> selectionQueryList,
            System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessible,
                 true)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            DevelopmentMessage = "Der Fadenführer {0} kann mit dem vorgegebenen System die Klemmposition nicht erreichen.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
            // Null clears every pin already in the list. An empty sequence adds nothing and
            // removes nothing.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Same value as the "YarnCarrier" parameter, assigned only in the constructors.
        /// </summary>
        public string YarnCarrier { get; private set; }
    }
}
