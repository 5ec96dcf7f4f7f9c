/*
 * Builds the CAC evidence message for the CAC_RangeMarksInvalidRangeMarks check, recording which
 * selections and pins it refers to. Each constructor hands the base the CAC kinds and true, sets a
 * fixed development text, and keeps the context behind a WeakReference. It then appends selection
 * queries to BackReferenceStateSelections and pin tuples to BackReferencePins. The three overloads
 * accept pins as an optional position, a required position, or a tuple sequence, which may be
 * null.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_RangeMarksInvalidRangeMarksMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructor
        /// associated to a <paramref name="context"/>, which the message itself only refers to weakly 
        /// (via <see cref="WeakReference{T}"/>).
        /// </summary>
        /// <param name="context">Name of the context, which the message itself only refers to weakly (via <see cref="WeakReference{T}"/>).</param>
        public CAC_RangeMarksInvalidRangeMarksMessage(object context, string selectionQuery, 
            Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidRangeMarks, true)
        {
            // The pin is optional; without it the message still refers to the location through the
            // selection query.
            if (pinPosition.HasValue)
            {
                // The stored tuple is (X, Y, null); a pin at (8, 1) is kept as (8, 1, null).
                BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.Value.X,
                    (uint)pinPosition.Value.Y, null));
            }

            // The formatting call has no arguments, and the text has no braces, so the result is
            // the literal itself.
            this.DevelopmentMessage = String.Format("Ungültige Bereichsmarkierungen vorhanden");
            // The context is referenced weakly, so consumers must call TryGetTarget and handle the
            // case where it has been collected.
            Context = new WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_RangeMarksInvalidRangeMarksMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) 
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidRangeMarks, true)
        {
            // This overload always adds one pin, because its position parameter cannot be null.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.X, 
                (uint)pinPosition.Y, null));

            this.DevelopmentMessage = String.Format("Ungültige Bereichsmarkierungen vorhanden");
            Context = new WeakReference<object>(context);

            // All queries are appended in the order the sequence yields them.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_RangeMarksInvalidRangeMarksMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidRangeMarks, true)
        {
            this.DevelopmentMessage = String.Format("Ungültige Bereichsmarkierungen vorhanden");
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions != null)
            {
                // Each supplied tuple is added as is, keeping the caller's control data kind.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A missing sequence leaves the pin collection explicitly empty.
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
