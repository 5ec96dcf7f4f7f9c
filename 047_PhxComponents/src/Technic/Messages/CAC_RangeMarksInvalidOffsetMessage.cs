/*
 * Builds the CAC evidence message for the CAC_RangeMarksInvalidOffset check, which concerns the
 * x-offsets between repeat ranges and the range start. Its three constructors share one pattern.
 * They call the base with the CAC kinds and true, set a fixed development text, and keep the
 * context through a WeakReference. They then record back references: selection query strings in
 * one list, and pin tuples of (X, Y, control data kind) in another. Callers choose an overload by
 * whether they have no pin, one pin, or a full pin sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_RangeMarksInvalidOffsetMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructor
        /// associated to a <paramref name="context"/>, which the message itself only refers to weakly 
        /// (via <see cref="WeakReference{T}"/>).
        /// </summary>
        /// <param name="context">Name of the context, which the message itself only refers to weakly (via <see cref="WeakReference{T}"/>).</param>
        public CAC_RangeMarksInvalidOffsetMessage(object context, string selectionQuery, 
            Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidOffset, true)
        {
            // When no position is known the pin list is left as the base constructor set it up,
            // and only the query is recorded.
            if (pinPosition.HasValue)
            {
                // The control data kind is left null; a position (5, 9) becomes the tuple (5, 9,
                // null).
                BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.Value.X,
                    (uint)pinPosition.Value.Y, null));
            }

            // The sentence contains no braces, so String.Format neither changes it nor throws a
            // format error.
            this.DevelopmentMessage = String.Format("Der x-Offset zwischen Wiederholbereich_2 und Wiederholbereich_1 muss identisch sein zum x-Offset zwischen Wiederholbereich_1 und Bereich Start");
            // Readers must resolve this weak reference with TryGetTarget, because the context may
            // already be collected.
            Context = new WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_RangeMarksInvalidOffsetMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) 
             : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidOffset, true)
        {
            // Because the position is required here, exactly one pin is appended.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.X,
                (uint)pinPosition.Y, null));

            this.DevelopmentMessage = String.Format("Der x-Offset zwischen Wiederholbereich_2 und Wiederholbereich_1 muss identisch sein zum x-Offset zwischen Wiederholbereich_1 und Bereich Start");
            Context = new WeakReference<object>(context);

            // All queries are appended in the order the caller's sequence yields them.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_RangeMarksInvalidOffsetMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInvalidOffset, true)
        {
            this.DevelopmentMessage = String.Format("Der x-Offset zwischen Wiederholbereich_2 und Wiederholbereich_1 muss identisch sein zum x-Offset zwischen Wiederholbereich_1 und Bereich Start");
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions != null)
            {
                // Tuples are added without conversion, so their third item may carry a real
                // control data kind.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence results in an empty pin list, even if the base constructor had
                // put entries in it.
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
