/*
 * Creates the collision-prevention message for a yarn carrier with no solution found, storing the
 * carrier name as the YarnCarrier parameter and as a property. Three overloads build the same
 * message from one query and an optional pin, a query list and one pin, or a query list and a pin
 * sequence. The base call passes the same kind and a false flag in every overload, so only the
 * back-reference data differ between them.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class COP_NoSolutionFoundMessage : EvidenceMessage
    {
        public COP_NoSolutionFoundMessage(String YarnCarrier, Object context, String selectionQuery, Position<UInt32>? pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_NoSolutionFound, false)
        {
            // Calling ToString on a null string throws NullReferenceException, so a null carrier
            // name fails here before anything is stored. For a non-null string it returns the same
            // text.
            AddParameter("YarnCarrier", YarnCarrier.ToString());

            this.YarnCarrier = YarnCarrier;

            // Only a present pin is added, and it gets a null ControlDataKind.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add(new (pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = @"Keine Lösung für Fadenführer {0} gefunden! Einbinden des Fadens unvermeidbar.";
            // Held weakly, so readers must handle a context that has since been collected.
            Context = new WeakReference<object?>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public COP_NoSolutionFoundMessage(String YarnCarrier, Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_NoSolutionFound, false)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());

            this.YarnCarrier = YarnCarrier;

            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"Keine Lösung für Fadenführer {0} gefunden! Einbinden des Fadens unvermeidbar.";
            Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public COP_NoSolutionFoundMessage(String YarnCarrier, Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.COP, ProcessUnitCollisionPreventionMessageKind.COP_NoSolutionFound, false)
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());

            this.YarnCarrier = YarnCarrier;

            DevelopmentMessage = @"Keine Lösung für Fadenführer {0} gefunden! Einbinden des Fadens unvermeidbar.";
            Context = new WeakReference<object?>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null pin sequence clears the list. Otherwise each tuple is added as given and
            // keeps its own ControlDataKind.
            if (pinPositions is {}) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Assigned only in the constructors; its text is identical to the YarnCarrier parameter.
        /// </summary>
        public String YarnCarrier {get; private set;}
    }
}
