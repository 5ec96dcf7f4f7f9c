/*
 * Builds the evidence message STG_RowProcKnittingSystemNotAvailable for a knitting system that
 * cannot be used, and carries that system's name in two places. Every constructor registers the
 * name as the message parameter KnittingSystem and also stores it in the KnittingSystem property,
 * and only then fills the back-references. Besides the name, the constructors take a context held
 * through a WeakReference, selection queries, and pins given as one Position or as a list of
 * tuples.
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
    /// EvidenceMessage: STG_RowProcKnittingSystemNotAvailable
    /// </summary>
    public sealed class STG_RowProcKnittingSystemNotAvailableMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Constructor for evidence message: STG_RowProcKnittingSystemNotAvailable
        /// </summary>
        public STG_RowProcKnittingSystemNotAvailableMessage
        (
            string KnittingSystem,
            object context,
            string selectionQuery,
            Position<uint>? pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcKnittingSystemNotAvailable,
                true
            )
        {
            // KnittingSystem is already a string, so ToString returns the same value; a null name
            // throws NullReferenceException here, before any other state is set.
            AddParameter("KnittingSystem", KnittingSystem.ToString());
            // The name is also kept in the property, so callers can read it directly without
            // looking it up among the registered parameters.
            this.KnittingSystem = KnittingSystem;
            // A null pinPosition only skips the pin; the parameter, text, context and query are
            // still set.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The text holds a {0} placeholder, and KnittingSystem is the only parameter these
            // constructors register.
            DevelopmentMessage = "Das Strick-System {0} kann nicht verwendet werden.";
            // Only a weak reference is kept, so Context may no longer yield its target after the
            // caller's object has been collected.
            Context = new WeakReference<object>(context);
            // Exactly one query is recorded in this overload, as given.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructor for evidence message: STG_RowProcKnittingSystemNotAvailable
        /// </summary>
        public STG_RowProcKnittingSystemNotAvailableMessage
        (
            string KnittingSystem,
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcKnittingSystemNotAvailable,
                true
            )
        {
            // As in the other constructors, the name must not be null, because ToString is called
            // on it first.
            AddParameter("KnittingSystem", KnittingSystem.ToString());
            this.KnittingSystem = KnittingSystem;
            // Because Position is not nullable here, exactly one pin is always added, with a null
            // data kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Das Strick-System {0} kann nicht verwendet werden.";
            Context = new WeakReference<object>(context);
            // The collection's Add method is handed to the ForEach extension, so the caller's
            // queries are copied into the message.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructor for evidence message: STG_RowProcKnittingSystemNotAvailable
        /// </summary>
        public STG_RowProcKnittingSystemNotAvailableMessage
        (
            string KnittingSystem,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? dataKind)>? pinPositions
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcKnittingSystemNotAvailable,
                true
            )
        {
            AddParameter("KnittingSystem", KnittingSystem.ToString());
            this.KnittingSystem = KnittingSystem;
            DevelopmentMessage = "Das Strick-System {0} kann nicht verwendet werden.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Pins arrive as complete tuples here, which may hold a null X or a specific data
            // kind.
            if (pinPositions != null)
            {
                // Each tuple is added unchanged, keeping whatever data kind the caller set.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Without a pin list the pin back-references are cleared, so only the parameter,
                // context and queries identify the problem.
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// KnittingSystem: the knitting system that cannot be used
        /// </summary>
        public string KnittingSystem { get; private set; }
    }
}
#pragma warning restore CA1001 // Typen, die Einmalfelder besitzen, sind einmalig
