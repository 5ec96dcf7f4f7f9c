/*
 * Builds the CAC evidence message for the CAC_InvalidSymbolsInColorColumns check, pointing back to
 * the offending selections and pin positions. Every constructor gives the base the same two kinds
 * and the flag true, stores a fixed development text, and wraps the context in a WeakReference.
 * Selection queries go into BackReferenceStateSelections, and pins go into BackReferencePins as
 * (X, Y, control data kind) tuples. Only the form of the pin input differs between the three
 * overloads.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_InvalidSymbolsInColorColumnsMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructor
        /// associated to a <paramref name="context"/>, which the message itself only refers to weakly 
        /// (via <see cref="WeakReference{T}"/>).
        /// </summary>
        /// <param name="context">Name of the context, which the message itself only refers to weakly (via <see cref="WeakReference{T}"/>).</param>
        public CAC_InvalidSymbolsInColorColumnsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInColorColumns, true)
        {
            // Passing null for the position is allowed; the message then carries the selection
            // query but no pin.
            if (pinPosition.HasValue)
            {
                // The X and Y values go into the first two tuple items, and the control data kind
                // stays null; for example (12, 4) is stored as (12, 4, null).
                BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.Value.X,
                    (uint)pinPosition.Value.Y, null));
            }

            // No format arguments are given, so this call only returns the literal text.
            this.DevelopmentMessage = String.Format("Invalid symbol found in the color column!");
            // Only a weak link is kept, so the message never prolongs the lifetime of the context
            // object.
            Context = new WeakReference<object>(context);

            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_InvalidSymbolsInColorColumnsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
             : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInColorColumns, true)
        {
            // A single pin is always added here, because this overload requires a position.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>((uint)pinPosition.X,
                (uint)pinPosition.Y, null));

            this.DevelopmentMessage = String.Format("Invalid symbol found in the color column!");
            Context = new WeakReference<object>(context);

            // Every query from the list is added, in enumeration order.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_InvalidSymbolsInColorColumnsMessage(
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<ValueTuple<uint?, uint, Data.PatternData.State.ControlDataKind?>>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidSymbolsInColorColumns, true)
        {
            this.DevelopmentMessage = String.Format("Invalid symbol found in the color column!");
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            if (pinPositions != null)
            {
                // Each tuple is stored as given, including any control data kind the caller
                // supplied.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // With no pin sequence the pin list is explicitly emptied, so the message ends up
                // with zero pins.
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
