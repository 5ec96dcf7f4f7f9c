/*
 * Builds the CAC evidence message for the CAC_RangeMarksNoGapAllowed check, which deals with
 * vertical gaps between repeat ranges. Its overloads call the base with the CAC kinds and true,
 * set one fixed development text, and hold the context only weakly. They record back references as
 * selection query strings and as pin tuples of (X, Y, control data kind). Which overload applies
 * depends on whether the caller has an optional single position, a required single position, or a
 * sequence of tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_RangeMarksNoGapAllowedMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructor
        /// associated to a <paramref name="context"/>, which the message itself only refers to weakly 
        /// (via <see cref="WeakReference{T}"/>).
        /// </summary>
        /// <param name="context">Name of the context, which the message itself only refers to weakly (via <see cref="WeakReference{T}"/>).</param>
        public CAC_RangeMarksNoGapAllowedMessage(object context, string selectionQuery, 
            Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksNoGapAllowed, true)
        {
            // If the position is null, no pin is added and only the selection query identifies the
            // location.
            if (pinPosition.HasValue)
            {
                // Only X and Y are taken from the position, and the control data kind is null; for
                // example (6, 10) becomes (6, 10, null).
                BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.Value.X,
                    (uint)pinPosition.Value.Y, null));
            }

            // Without format arguments or braces, String.Format returns this text unchanged.
            this.DevelopmentMessage = String.Format("Es darf keine vertikale Unterbrechung zwischen den Wiederholbereichen geben");
            // Because the reference is weak, the message does not stop the context from being
            // garbage collected.
            Context = new WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_RangeMarksNoGapAllowedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) 
             : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksNoGapAllowed, true)
        {
            // With a non-nullable position, exactly one pin is appended every time.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.X,
                (uint)pinPosition.Y, null));

            this.DevelopmentMessage = String.Format("Es darf keine vertikale Unterbrechung zwischen den Wiederholbereichen geben");
            Context = new WeakReference<object>(context);

            // The queries are added one after another in enumeration order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_RangeMarksNoGapAllowedMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksNoGapAllowed, true)
        {
            this.DevelopmentMessage = String.Format("Es darf keine vertikale Unterbrechung zwischen den Wiederholbereichen geben");
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions != null)
            {
                // Tuples pass through untouched, so any control data kind in them is kept.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // With a null sequence the pin list is emptied, and the message holds zero pins.
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
