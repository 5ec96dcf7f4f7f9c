/*
 * Builds the CAC evidence message for the CAC_RangeMarksSameRangeSameWidth check, which concerns a
 * range keeping the same width as in the row below. All three constructors use the same base call
 * with the CAC kinds and true. Each sets an identical fixed development text and keeps the context
 * through a WeakReference. They then add selection queries and (X, Y, control data kind) pin
 * tuples to the back-reference lists. The overloads differ only in how pins are supplied.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_RangeMarksSameRangeSameWidthMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructor
        /// associated to a <paramref name="context"/>, which the message itself only refers to weakly 
        /// (via <see cref="WeakReference{T}"/>).
        /// </summary>
        /// <param name="context">Name of the context, which the message itself only refers to weakly (via <see cref="WeakReference{T}"/>).</param>
        public CAC_RangeMarksSameRangeSameWidthMessage(object context, string selectionQuery, 
            Data.Position<uint>? pinPosition) : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksSameRangeSameWidth, true)
        {
            // A null position means no pin is added, and only the query identifies where the
            // problem is.
            if (pinPosition.HasValue)
            {
                // The position is stored as (X, Y, null); for example a pin at (2, 15) becomes (2,
                // 15, null).
                BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.Value.X,
                    (uint)pinPosition.Value.Y, null));
            }

            // The text contains no placeholders, so this call just returns it.
            this.DevelopmentMessage = String.Format("Ein Bereich muss immer dieselbe Breite haben wie in der Reihe darunter");
            // Readers must resolve the context with TryGetTarget, because a weak reference may
            // have lost its target.
            Context = new WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_RangeMarksSameRangeSameWidthMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition) 
             : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksSameRangeSameWidth, true)
        {
            // The fully qualified Position type is required, so one pin is always appended.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.X,
                (uint)pinPosition.Y, null));

            this.DevelopmentMessage = String.Format("Ein Bereich muss immer dieselbe Breite haben wie in der Reihe darunter");
            Context = new WeakReference<object>(context);

            // Every query in the list is appended in the order given.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_RangeMarksSameRangeSameWidthMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksSameRangeSameWidth, true)
        {
            this.DevelopmentMessage = String.Format("Ein Bereich muss immer dieselbe Breite haben wie in der Reihe darunter");
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions != null)
            {
                // Each tuple goes in unchanged, with its control data kind as the caller set it.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Without a sequence the pin list is cleared, so the message has no pins.
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
