/*
 * Builds a precondition-check evidence message for a multi-gauge colour conflict between
 * neighbouring needles, with a fixed German development text and no named parameters. Each
 * constructor holds the caller's context through a weak reference, adds one or more state
 * selection queries, and records pin positions as back-references. The three overloads differ only
 * in whether the query and the pins come singly, as a list, or as optional values.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "<Ausstehend>")]
    public sealed class PRE_MultiGaugeColorsMessage : EvidenceMessage {
        public PRE_MultiGaugeColorsMessage(object context, string selectionQuery, Position<uint>? pinPosition) : 
            base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiGaugeColors, false) {
            // A missing position adds no pin, while the single query is still recorded.
            if(pinPosition != null) {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            this.DevelopmentMessage = "MultiGauge-Bereich und feiner Bereich in benachbarter Nadel mit derselben Farbe vorhanden";

            // The weak reference lets the context be garbage-collected while the message lives on,
            // so readers of Context must expect the target to be gone.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Here the position is required, so exactly one pin with a null kind is added.
        /// </summary>
        public PRE_MultiGaugeColorsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : 
            base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiGaugeColors, false) {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "MultiGauge-Bereich und feiner Bereich in benachbarter Nadel mit derselben Farbe vorhanden";

            this.Context = new System.WeakReference<object>(context);
            // Queries are appended in the list's order, after the pin and the development text are
            // set.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Unlike the other overloads, this one copies the kind of every tuple, and a null pin list
        /// clears the pins rather than adding any.
        /// </summary>
        public PRE_MultiGaugeColorsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions) :
            base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiGaugeColors, false) {

            this.DevelopmentMessage = "MultiGauge-Bereich und feiner Bereich in benachbarter Nadel mit derselben Farbe vorhanden";

            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if(pinPositions != null) {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            } else {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
