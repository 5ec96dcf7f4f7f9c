/*
 * Builds the collision-prevention evidence message for a replaced ESCI index. The index is stored
 * twice: as a named text parameter and as a read-only property. The three constructors differ only
 * in how back-reference data arrive: one selection query with an optional pin, a list of queries
 * with exactly one pin, or a list of queries with a sequence of pins. Each constructor wraps the
 * caller's context in a weak reference, so the message does not keep that object alive.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class COP_ESCIReplacedMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition adds no pin. A value adds one pin with no ControlDataKind. The single
        /// query is always added, whatever its value.
        /// </summary>
        public COP_ESCIReplacedMessage(Int32 EsciIndex, Object context, String selectionQuery, Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_ESCIReplaced, false)
        {
            // The development text has one placeholder, {0}, and this is the only parameter added.
            AddParameter("EsciIndex", EsciIndex.ToString());

            this.EsciIndex = EsciIndex;

            if (pinPosition != null)
                BackReferencePins.PinPositions.Add(new (pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = @"ESCI {0} wurde durch ESCI 50 ersetzt. Bei Wendeplattieren mit Schuss-Einstreifer muss der Einschalt-Korrekturwert mindesten 7 NIC betragen";
            // Readers must call TryGetTarget and cope with a context that has already been
            // collected.
            Context = new WeakReference<object?>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The pin is not nullable here, so this overload always adds exactly one pin. Queries are
        /// appended in the list's order.
        /// </summary>
        public COP_ESCIReplacedMessage(Int32 EsciIndex, Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_ESCIReplaced, false)
        {
            AddParameter("EsciIndex", EsciIndex.ToString());

            this.EsciIndex = EsciIndex;

            BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"ESCI {0} wurde durch ESCI 50 ersetzt. Bei Wendeplattieren mit Schuss-Einstreifer muss der Einschalt-Korrekturwert mindesten 7 NIC betragen";
            Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins arrive as (x, y, controlDataKind) tuples where x may be null. They are copied one
        /// by one in enumeration order, duplicates included.
        /// </summary>
        public COP_ESCIReplacedMessage(Int32 EsciIndex, Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_ESCIReplaced, false)
        {
            AddParameter("EsciIndex", EsciIndex.ToString());

            this.EsciIndex = EsciIndex;
            DevelopmentMessage = @"ESCI {0} wurde durch ESCI 50 ersetzt. Bei Wendeplattieren mit Schuss-Einstreifer muss der Einschalt-Korrekturwert mindesten 7 NIC betragen";
            Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence empties the pin list instead of adding to it.
            if (pinPositions is {}) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Set only by the constructors; it holds the same value as the EsciIndex parameter, but as
        /// an Int32.
        /// </summary>
        public Int32 EsciIndex {get; private set;}
    }
}
