/*
 * Builds the CAC evidence message for the CAC_RangeMarksTooManyRanges check, together with
 * references to the affected selections and pins. Each constructor calls the base with the CAC
 * kinds and true, stores a fixed development text, and wraps the context in a WeakReference. It
 * then adds selection queries and pin tuples to the two back-reference collections. Pins can be
 * given as an optional position, a required position, or a nullable sequence of tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_RangeMarksTooManyRangesMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructor
        /// associated to a <paramref name="context"/>, which the message itself only refers to weakly 
        /// (via <see cref="WeakReference{T}"/>).
        /// </summary>
        /// <param name="context">Name of the context, which the message itself only refers to weakly (via <see cref="WeakReference{T}"/>).</param>
        public CAC_RangeMarksTooManyRangesMessage(object context, string selectionQuery,
             Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksTooManyRanges, true)
        {
            // The pin is recorded only when a position is present, and the query is added either
            // way.
            if (pinPosition.HasValue)
            {
                // The tuple gets X and Y and a null control data kind; for example (1, 1) becomes
                // (1, 1, null).
                BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.Value.X,
                    (uint)pinPosition.Value.Y, null));
            }

            // No arguments and no braces means String.Format hands back the text as written.
            this.DevelopmentMessage = String.Format("Zu viele Wiederholbereiche definiert");
            // The weak reference leaves the context free to be collected independently of this
            // message.
            Context = new WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_RangeMarksTooManyRangesMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
             : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksTooManyRanges, true)
        {
            // This overload always records exactly one pin from its required position.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.X,
                (uint)pinPosition.Y, null));

            this.DevelopmentMessage = String.Format("Zu viele Wiederholbereiche definiert");
            Context = new WeakReference<object>(context);

            // Queries are appended in the order the sequence enumerates them.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_RangeMarksTooManyRangesMessage(object context, IEnumerable<string> selectionQueryList, 
            IEnumerable<ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksTooManyRanges, true)
        {
            this.DevelopmentMessage = String.Format("Zu viele Wiederholbereiche definiert");
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions != null)
            {
                // Supplied tuples are added as they are, including their third item.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence leaves the message with an empty pin list.
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
