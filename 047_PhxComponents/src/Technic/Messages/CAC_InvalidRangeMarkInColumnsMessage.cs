/*
 * Builds the CAC evidence message for the CAC_InvalidRangeMarkInColumns check and records where in
 * the pattern the problem lies. All three constructors pass the same message kinds to the base,
 * set the same fixed development text, and hold the context only weakly. Each then fills two
 * back-reference lists: selection queries and pin positions. The constructors differ in how pins
 * arrive: one optional position, one required position, or a ready-made sequence of pin tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_InvalidRangeMarkInColumnsMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructor
        /// associated to a <paramref name="context"/>, which the message itself only refers to weakly 
        /// (via <see cref="WeakReference{T}"/>).
        /// </summary>
        /// <param name="context">Name of the context, which the message itself only refers to weakly (via <see cref="WeakReference{T}"/>).</param>
        public CAC_InvalidRangeMarkInColumnsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidRangeMarkInColumns, true)
        {
            // Without a position no pin is recorded, so the message points back only through its
            // selection query.
            if (pinPosition.HasValue)
            {
                // The position becomes an (X, Y, no control data kind) tuple; for example X=3, Y=7
                // gives (3, 7, null).
                BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.Value.X,
                    (uint)pinPosition.Value.Y, null));
            }

            // The text has no braces or placeholders, so String.Format returns it exactly as
            // written.
            this.DevelopmentMessage = String.Format("Wiederholbereiche sind nur in Farbspalten zulässig!");
            // A weak reference does not keep the context alive, so a reader must use TryGetTarget
            // and cope with a collected target.
            Context = new WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The position is not nullable here, so this constructor always appends exactly one pin.
        /// </summary>
        public CAC_InvalidRangeMarkInColumnsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
             : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidRangeMarkInColumns, true)
        {
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.X,
                (uint)pinPosition.Y, null));

            this.DevelopmentMessage = String.Format("Wiederholbereiche sind nur in Farbspalten zulässig!");
            Context = new WeakReference<object>(context);

            // Queries are appended one by one in the order the sequence yields them.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_InvalidRangeMarkInColumnsMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidRangeMarkInColumns, true)
        {
            this.DevelopmentMessage = String.Format("Wiederholbereiche sind nur in Farbspalten zulässig!");
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions != null)
            {
                // Tuples are copied in unchanged, so a caller can set the first item to null or
                // pass its own control data kind in the third item.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null sequence leaves the pin list empty, whatever it held after the base
                // constructor ran.
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
