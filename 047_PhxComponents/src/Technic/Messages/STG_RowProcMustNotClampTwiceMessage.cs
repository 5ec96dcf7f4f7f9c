/*
 * Builds the evidence message STG_RowProcMustNotClampTwice, whose development text says that a
 * yarn carrier cannot be clamped repeatedly. The three constructors take a context, held only
 * through a WeakReference, one or more selection queries, and the pin locations given either as a
 * single Position or as a list of tuples. None of them registers a parameter, so the text does not
 * identify which carrier was clamped twice.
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
    /// EvidenceMessage: STG_RowProcMustNotClampTwice
    /// </summary>
    public sealed class STG_RowProcMustNotClampTwiceMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Constructor for evidence message: STG_RowProcMustNotClampTwice
        /// </summary>
        public STG_RowProcMustNotClampTwiceMessage
        (
            object context,
            string selectionQuery,
            Position<uint>? pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcMustNotClampTwice,
                true
            )
        {
            // A null pinPosition adds no pin, but the message still records its query and context.
            if (pinPosition != null)
            {
                // The unwrapped position becomes a tuple whose data kind is always null.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Yarn carrier can not be clamped repeatedly!";
            // Only a weak reference is stored, so Context can lose its target once the caller's
            // object is collected.
            Context = new WeakReference<object>(context);
            // This overload records exactly one selection query, as given.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructor for evidence message: STG_RowProcMustNotClampTwice
        /// </summary>
        public STG_RowProcMustNotClampTwiceMessage
        (
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcMustNotClampTwice,
                true
            )
        {
            // Here the Position is mandatory, so exactly one pin is always added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Yarn carrier can not be clamped repeatedly!";
            Context = new WeakReference<object>(context);
            // The ForEach extension receives the collection's Add method and copies the caller's
            // queries into the message.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructor for evidence message: STG_RowProcMustNotClampTwice
        /// </summary>
        public STG_RowProcMustNotClampTwiceMessage
        (
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? dataKind)>? pinPositions
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcMustNotClampTwice,
                true
            )
        {
            DevelopmentMessage = "Yarn carrier can not be clamped repeatedly!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // In this overload pins come as ready tuples, possibly with a null X or a set data
            // kind.
            if (pinPositions != null)
            {
                // Tuples are added as given, keeping their data kind.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null list clears the pin back-references, so no pin location is attached.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
#pragma warning restore CA1001 // Typen, die Einmalfelder besitzen, sind einmalig
