/*
 * Builds the collision-prevention message for overlapping presser foot ranges. It has no
 * parameters and no extra properties, and its development text has no placeholders. Each overload
 * only fills the pin and selection-query back-references and keeps the context weakly. The three
 * overloads accept one query with an optional pin, a query list with one pin, or a query list with
 * a sequence of pins.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class COP_OverlappingPresserFootRangesMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition adds no pin, while a value adds one with no ControlDataKind. The
        /// single query is always added.
        /// </summary>
        public COP_OverlappingPresserFootRangesMessage(Object context, String selectionQuery, Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_OverlappingPresserFootRanges, false)
        {

            if (pinPosition != null)
                BackReferencePins.PinPositions.Add(new (pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = @"Der angegebene Einstreifer-Korrekturwert führt zu widersprüchlichen Schaltzeitpunkten. Der Einstreifer wird nicht aktiviert!";
            // A weak reference, so readers must check whether the context is still alive.
            Context = new WeakReference<object?>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Always adds exactly one pin and appends every query in list order.
        /// </summary>
        public COP_OverlappingPresserFootRangesMessage(Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_OverlappingPresserFootRanges, false)
        {

            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"Der angegebene Einstreifer-Korrekturwert führt zu widersprüchlichen Schaltzeitpunkten. Der Einstreifer wird nicht aktiviert!";
            Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public COP_OverlappingPresserFootRangesMessage(Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_OverlappingPresserFootRanges, false)
        {

            DevelopmentMessage = @"Der angegebene Einstreifer-Korrekturwert führt zu widersprüchlichen Schaltzeitpunkten. Der Einstreifer wird nicht aktiviert!";
            Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence clears the pin list. Otherwise each tuple is added unchanged,
            // including a null x or ControlDataKind.
            if (pinPositions is {}) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
