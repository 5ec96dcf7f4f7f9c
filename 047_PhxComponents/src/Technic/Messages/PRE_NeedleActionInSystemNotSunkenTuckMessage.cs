/*
 * Builds a precondition-check evidence message for a needle action whose system offers no function
 * for a not-sunken tuck. The three constructors share the same steps: pin positions become
 * back-references, the context is kept only through a weak reference, selection queries are added
 * as state back-references, and the development text is fixed. They pass true as the third base
 * argument, where the multi-gauge colour message passes false.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages {
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "<Ausstehend>")]
    public sealed class PRE_NeedleActionInSystemNotSunkenTuckMessage : EvidenceMessage {
        public PRE_NeedleActionInSystemNotSunkenTuckMessage(object context, string selectionQuery, Position<uint>? pinPosition) : 
            base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionInSystemNotSunkenTuck, true) {
            
            // With a null position no pin is added, but the single query is still recorded.
            if(pinPosition != null) {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            this.DevelopmentMessage = "System function for not sunken tuck not available";

            // A weak reference does not keep the context alive; once the context is collected, the
            // message still holds its queries and pins.
            this.Context = new System.WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Required position: one pin with a null kind, plus every query from the list in order.
        /// </summary>
        public PRE_NeedleActionInSystemNotSunkenTuckMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : 
            base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionInSystemNotSunkenTuck, true) {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "System function for not sunken tuck not available";

            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// The only overload that can carry a kind per pin, which it takes from each supplied
        /// tuple.
        /// </summary>
        public PRE_NeedleActionInSystemNotSunkenTuckMessage(object context, IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions) :
            base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionInSystemNotSunkenTuck, true) {

            this.DevelopmentMessage = "System function for not sunken tuck not available";

            this.Context = new System.WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Tuples keep their own kind values; for a null sequence the pin list is cleared and
            // ends empty.
            if(pinPositions != null) {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            } else {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
