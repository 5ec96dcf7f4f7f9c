/*
 * Builds the evidence message STG_RowProcYarnCarrierNotAccessible for a yarn carrier that cannot
 * be reached, and keeps that carrier's name. Every constructor first registers the name as the
 * message parameter YarnCarrier and stores it in the YarnCarrier property, then sets a German
 * development text with a {0} placeholder. It also records a context, held through a
 * WeakReference, selection queries, and pins given as one Position or as a list of tuples.
 */
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

#pragma warning disable CA1001 // Typen, die Einmalfelder besitzen, sind einmalig
namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// EvidenceMessage: STG_RowProcYarnCarrierNotAccessible
    /// </summary>
    public sealed class STG_RowProcYarnCarrierNotAccessibleMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Constructor for evidence message: STG_RowProcYarnCarrierNotAccessible
        /// </summary>
        public STG_RowProcYarnCarrierNotAccessibleMessage
        (
            string YarnCarrier,
            object context,
            string selectionQuery,
            Position<uint>? pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcYarnCarrierNotAccessible,
                true
            )
        {
            // YarnCarrier is already a string, so ToString returns the same value; a null name
            // throws NullReferenceException here, before any other field is set.
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            // The name is also kept in the property, so callers can read it directly without
            // looking it up among the parameters.
            this.YarnCarrier = YarnCarrier;
            // A null pin only skips the pin back-reference; the parameter, text, context and query
            // are still set.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The {0} placeholder has YarnCarrier as the only parameter registered by these
            // constructors.
            DevelopmentMessage = "Der Fadenführer {0} kann nicht erreicht werden.";
            // Context is held weakly, so the message does not keep the caller's object alive.
            Context = new WeakReference<object>(context);
            // Exactly one query is recorded, without a null check.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructor for evidence message: STG_RowProcYarnCarrierNotAccessible
        /// </summary>
        public STG_RowProcYarnCarrierNotAccessibleMessage
        (
            string YarnCarrier,
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcYarnCarrierNotAccessible,
                true
            )
        {
            // The name must be non-null here as well, because ToString is called on it first.
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            // A non-nullable Position means exactly one pin is added, with a null data kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Der Fadenführer {0} kann nicht erreicht werden.";
            Context = new WeakReference<object>(context);
            // The ForEach extension receives the collection's Add method and copies every caller
            // query into the message.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructor for evidence message: STG_RowProcYarnCarrierNotAccessible
        /// </summary>
        public STG_RowProcYarnCarrierNotAccessibleMessage
        (
            string YarnCarrier,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? dataKind)>? pinPositions
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcYarnCarrierNotAccessible,
                true
            )
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            DevelopmentMessage = "Der Fadenführer {0} kann nicht erreicht werden.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Caller tuples may carry a null X or a specific data kind, and both are kept.
            if (pinPositions != null)
            {
                // Each tuple is added unchanged, unlike the Position overloads, which set the data
                // kind to null.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Without a pin list the pin back-references are cleared, so only the name,
                // context and queries identify the case.
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// YarnCarrier: the yarn carrier that cannot be reached
        /// </summary>
        public string YarnCarrier { get; private set; }
    }
}
#pragma warning restore CA1001 // Typen, die Einmalfelder besitzen, sind einmalig
