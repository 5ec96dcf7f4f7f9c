/*
 * Builds the CAC evidence message for the CAC_RangeMarksInvalidOrder check and attaches references
 * to the affected pattern locations. All overloads send the same CAC kinds and true to the base,
 * assign one fixed development text, and store the context only weakly. They then add selection
 * queries and pin tuples to the back-reference collections. The overloads differ only in whether
 * the pin comes as an optional position, a required position, or a prepared tuple sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_RangeMarksInvalidOrderMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructor
        /// associated to a <paramref name="context"/>, which the message itself only refers to weakly 
        /// (via <see cref="WeakReference{T}"/>).
        /// </summary>
        /// <param name="context">Name of the context, which the message itself only refers to weakly (via <see cref="WeakReference{T}"/>).</param>
        public CAC_RangeMarksInvalidOrderMessage(object context, string selectionQuery,
             Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidOrder, true)
        {
            // A null position simply skips the pin, and the selection query below is still added.
            if(pinPosition.HasValue)
            {
                // The position's X and Y fill the first two items, and null marks the absence of a
                // control data kind; for example (0, 2) becomes (0, 2, null).
                BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.Value.X,
                    (uint)pinPosition.Value.Y, null));
            }

            // The text has no placeholders, so the formatting call yields the literal unchanged.
            this.DevelopmentMessage = String.Format("Ungültige Reihenfolge von Wiederholbereichen");
            // Wrapping the context weakly lets it be garbage collected while this message still
            // exists.
            Context = new WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_RangeMarksInvalidOrderMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) 
             : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidOrder, true)
        {
            // There is no null check here; the required position always yields one pin.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.X,
                (uint)pinPosition.Y, null));

            this.DevelopmentMessage = String.Format("Ungültige Reihenfolge von Wiederholbereichen");
            Context = new WeakReference<object>(context);

            // Each query string is appended in sequence order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_RangeMarksInvalidOrderMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidOrder, true)
        {
            this.DevelopmentMessage = String.Format("Ungültige Reihenfolge von Wiederholbereichen");
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions != null)
            {
                // Caller-built tuples are stored as they are, with no cast or defaulting.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // When no sequence is given, the pins are cleared, so the message has none.
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
