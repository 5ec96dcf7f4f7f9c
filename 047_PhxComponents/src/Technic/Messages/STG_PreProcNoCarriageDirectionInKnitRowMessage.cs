/*
 * Builds the stroke-generation evidence message STG_PreProcNoCarriageDirectionInKnitRow, whose
 * development text reports a missing carriage direction instruction. Three constructors fill the
 * same inherited back-reference collections in different ways: one optional pin with one selection
 * query, one required pin with many queries, or a ready list of pin tuples with many queries.
 * Every constructor passes the same kind and true to the base, keeps the caller's context only
 * through a WeakReference and sets the same fixed text.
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
    /// EvidenceMessage: STG_PreProcNoCarriageDirectionInKnitRow
    /// </summary>
    public sealed class STG_PreProcNoCarriageDirectionInKnitRowMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Constructor for evidence message: STG_PreProcNoCarriageDirectionInKnitRow
        /// </summary>
        public STG_PreProcNoCarriageDirectionInKnitRowMessage
        (
            object context,
            string selectionQuery,
            Position<uint>? pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PreProcNoCarriageDirectionInKnitRow,
                true
            )
        {
            // A null pinPosition leaves the pin back-references untouched, so the message can
            // still be built for a row that has no pin location.
            if (pinPosition != null)
            {
                // The nullable struct is unwrapped into an (X, Y, dataKind) tuple, and the data
                // kind is always left null here.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Missing carriage direction instruction!";
            // Only a weak reference to context is held, so the message does not keep that object
            // alive; once it has been collected, TryGetTarget on Context returns false.
            Context = new WeakReference<object>(context);
            // The single query is added exactly as passed; this constructor does no null or empty
            // check on it.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructor for evidence message: STG_PreProcNoCarriageDirectionInKnitRow
        /// </summary>
        public STG_PreProcNoCarriageDirectionInKnitRowMessage
        (
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PreProcNoCarriageDirectionInKnitRow,
                true
            )
        {
            // This overload takes a non-nullable Position, so exactly one pin is always recorded,
            // again with a null data kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Missing carriage direction instruction!";
            Context = new WeakReference<object>(context);
            // The Add method of the selection query collection is handed to the ForEach extension,
            // which copies the caller's queries into the message.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructor for evidence message: STG_PreProcNoCarriageDirectionInKnitRow
        /// </summary>
        public STG_PreProcNoCarriageDirectionInKnitRowMessage
        (
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? dataKind)>? pinPositions
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_PreProcNoCarriageDirectionInKnitRow,
                true
            )
        {
            DevelopmentMessage = "Missing carriage direction instruction!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // The three-argument overloads differ in how pins arrive; here they come as complete
            // tuples, so X may be null and a data kind may be set.
            if (pinPositions != null)
            {
                // Tuples are added unchanged, unlike the Position overloads, which always pass
                // null as the data kind.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // With no pin list the pin back-references are cleared, so the message ends up
                // with no pin location.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
#pragma warning restore CA1001 // Typen, die Einmalfelder besitzen, sind einmalig
