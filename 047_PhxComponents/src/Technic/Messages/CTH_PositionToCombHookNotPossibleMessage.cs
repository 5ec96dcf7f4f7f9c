/*
 * Builds a CTH evidence message of kind CTH_PositionToCombHookNotPossible, saying the pattern
 * cannot be positioned to the comb hook. It adds no named parameters, and its development text has
 * no placeholder. Instead it keeps a weak reference to a caller-supplied context and records state
 * selection queries next to the pin back-references. The three constructors take one query with an
 * optional single pin, a query list with one pin, or a query list with an optional pin sequence.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;


namespace Phx.Components.Technic.Messages
{
    public sealed class CTH_PositionToCombHookNotPossibleMessage
        : EvidenceMessage
    {
        #region Constructors
        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        CTH_PositionToCombHookNotPossibleMessage(
            Object context,
            String selectionQuery,
            Position<UInt32>? pinPosition

        ) : base(
                EvidenceMessageKind.CTH,
                ProcessUnitCombThreadMessageKind.CTH_PositionToCombHookNotPossible,
                true
            )
        {

            // A null pinPosition is allowed here and simply leaves PinPositions untouched.
            if (pinPosition.HasValue)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Muster kann nicht zu Kammhaken positioniert werden!";

            // A WeakReference does not keep context alive; once the context is collected, readers
            // of Context get no target from TryGetTarget.
            this.Context = new WeakReference<Object>(context);
            // The one query is appended to the state selection queries.
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        CTH_PositionToCombHookNotPossibleMessage(
            Object context,
            IEnumerable<String> selectionQueryList,
            Position<UInt32> pinPosition
        ) : base(
                EvidenceMessageKind.CTH,
                ProcessUnitCombThreadMessageKind.CTH_PositionToCombHookNotPossible,
                true
            )
        {

            // The position is not nullable in this overload, so exactly one pin is added.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Muster kann nicht zu Kammhaken positioniert werden!";

            this.Context = new WeakReference<Object>(context);

            // Each query from the list is appended through the collection's Add method, passed as
            // a delegate.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }


        /// <summary>
        /// Konstruktor
        /// </summary>
        public
        CTH_PositionToCombHookNotPossibleMessage(
            Object context,
            IEnumerable<String> selectionQueryList,
            IEnumerable<(UInt32? x, UInt32 y, ControlDataKind? controlDataKind)>? pinPositions
        ) : base(
                EvidenceMessageKind.CTH,
                ProcessUnitCombThreadMessageKind.CTH_PositionToCombHookNotPossible,
                true
            )
        {
            DevelopmentMessage = "Muster kann nicht zu Kammhaken positioniert werden!";

            this.Context = new WeakReference<Object>(context);

            // Queries go in before the pins; the two lists are independent, so this order does not
            // matter.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null pin sequence clears PinPositions, so the message then carries selection
            // queries but no pins.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }


        #endregion
    }
}
