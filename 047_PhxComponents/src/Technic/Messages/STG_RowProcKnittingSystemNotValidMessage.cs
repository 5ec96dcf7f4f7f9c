/*
 * Builds the evidence message STG_RowProcKnittingSystemNotValid, whose development text says that
 * a knitting system is not available on this machine. Unlike STG_RowProcKnittingSystemNotAvailable
 * it registers no parameter and keeps no system name, so the text alone describes the problem. Its
 * three constructors fill the context, selection query and pin back-references the same way as the
 * other row-processing messages and pass true to the base constructor.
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
    /// EvidenceMessage: STG_RowProcKnittingSystemNotValid
    /// </summary>
    public sealed class STG_RowProcKnittingSystemNotValidMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Constructor for evidence message: STG_RowProcKnittingSystemNotValid
        /// </summary>
        public STG_RowProcKnittingSystemNotValidMessage
        (
            object context,
            string selectionQuery,
            Position<uint>? pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcKnittingSystemNotValid,
                true
            )
        {
            // A null pinPosition is allowed and simply adds no pin; the query and context are
            // still recorded.
            if (pinPosition != null)
            {
                // Value is safe to read after the null check; the tuple always gets a null data
                // kind.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // No parameter is registered, so the text contains no placeholder and names no
            // particular system.
            DevelopmentMessage = "Knitting system not available on this machine! Knitting system";
            // Context is held weakly, so the message does not keep the caller's object alive.
            Context = new WeakReference<object>(context);
            // One query is added as passed, without a null check.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructor for evidence message: STG_RowProcKnittingSystemNotValid
        /// </summary>
        public STG_RowProcKnittingSystemNotValidMessage
        (
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcKnittingSystemNotValid,
                true
            )
        {
            // The non-nullable Position guarantees exactly one pin in this overload.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Knitting system not available on this machine! Knitting system";
            Context = new WeakReference<object>(context);
            // The Add method is given to the ForEach extension, which copies every query in the
            // list into the message.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructor for evidence message: STG_RowProcKnittingSystemNotValid
        /// </summary>
        public STG_RowProcKnittingSystemNotValidMessage
        (
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? dataKind)>? pinPositions
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcKnittingSystemNotValid,
                true
            )
        {
            DevelopmentMessage = "Knitting system not available on this machine! Knitting system";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples supplied by the caller may carry a null X or a specific data kind.
            if (pinPositions != null)
            {
                // Each tuple is stored unchanged, unlike the Position overloads, which set the
                // kind to null.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null list clears the pin back-references, leaving the message with no pin
                // location.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
#pragma warning restore CA1001 // Typen, die Einmalfelder besitzen, sind einmalig
