/*
 * Builds the evidence message STG_RowProcInvalidCombinatioOfNeedleactions, whose development text
 * (in German) reports an invalid combination of needle actions within one technique row. Its three
 * constructors have the same shape as the other row-processing messages: a context kept through a
 * WeakReference, selection queries, and pins given either as one Position or as a list of tuples.
 * Each one passes the same message kind and true to the base constructor.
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
    /// EvidenceMessage: STG_RowProcInvalidCombinatioOfNeedleactions
    /// </summary>
    public sealed class STG_RowProcInvalidCombinatioOfNeedleactionsMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Constructor for evidence message: STG_RowProcInvalidCombinatioOfNeedleactions
        /// </summary>
        public STG_RowProcInvalidCombinatioOfNeedleactionsMessage
        (
            object context,
            string selectionQuery,
            Position<uint>? pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcInvalidCombinatioOfNeedleactions,
                true
            )
        {
            // The pin is optional here; with null no pin is added, and the single selection query
            // is still recorded.
            if (pinPosition != null)
            {
                // Value is read only after the null check, so it cannot throw; the resulting tuple
                // has a null data kind.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Ungültige Kombination von Nadelaktionen in einer Technikreihe";
            // Context is wrapped in a WeakReference, so the message does not extend the object's
            // lifetime, and readers must handle a target that has already been collected.
            Context = new WeakReference<object>(context);
            // Exactly one query is added as given, without any null or empty check.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructor for evidence message: STG_RowProcInvalidCombinatioOfNeedleactions
        /// </summary>
        public STG_RowProcInvalidCombinatioOfNeedleactionsMessage
        (
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcInvalidCombinatioOfNeedleactions,
                true
            )
        {
            // The non-nullable Position makes the pin mandatory in this overload: exactly one
            // tuple is added, with a null data kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Ungültige Kombination von Nadelaktionen in einer Technikreihe";
            Context = new WeakReference<object>(context);
            // The collection's Add method is passed to the ForEach extension to copy every caller
            // query into the message.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructor for evidence message: STG_RowProcInvalidCombinatioOfNeedleactions
        /// </summary>
        public STG_RowProcInvalidCombinatioOfNeedleactionsMessage
        (
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? dataKind)>? pinPositions
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcInvalidCombinatioOfNeedleactions,
                true
            )
        {
            DevelopmentMessage = "Ungültige Kombination von Nadelaktionen in einer Technikreihe";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Pins come as finished tuples here, so entries may carry a null X or a specific data
            // kind.
            if (pinPositions != null)
            {
                // Tuples go into the pin back-references unchanged, without the null data kind
                // that the Position overloads add.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null list clears the pin back-references, so the message refers to no pin at
                // all.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
#pragma warning restore CA1001 // Typen, die Einmalfelder besitzen, sind einmalig
