/*
 * Records an invalid arrangement of alignment ranges in one row as an EvidenceMessage of kind ALI.
 * All three constructors give the base the same kind pair and false. Each stores the row both as
 * the named parameter "Row" and as a property, sets a fixed development text, and keeps the
 * context only as a weak reference. They differ in what they add to the back-reference lists: one
 * query with an optional pin, several queries with one required pin, or several queries with a
 * caller-built pin list.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// <para>Die ALI_InvalidOrderOfAlignmentRangesMessage tritt auf wenn Ausrichtbereiche an ungültigen Stellen (z.B. an Kanten bzw:bis Maschinen höhe max 80) gefunden wurden.
    /// <br/>Created by: ALI/PreProcess</para>
    /// </summary>
    public sealed class ALI_InvalidOrderOfAlignmentRangesMessage : EvidenceMessage
    {
        /// <summary>
        /// Row label exactly as the caller passed it; only the constructors set it.
        /// </summary>
        public String Row { get; private set; }

        /// <summary>
        /// When pinPosition is null, no pin entry is added.
        /// </summary>
        public ALI_InvalidOrderOfAlignmentRangesMessage(String Row, Object context, String selectionQuery, Position<UInt32>? pinPosition) 
            : base(EvidenceMessageKind.ALI, StateAlignmentMessageKind.ALI_InvalidOrderOfAlignmentRanges, false)
        {
            // Row must not be null, because ToString is called on it before anything else.
            this.AddParameter("Row", Row.ToString());
            this.Row = Row;

            // A pin is stored as (X, Y, null): X widens into the tuple's nullable first slot and
            // the ControlDataKind slot stays empty.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Ungültige Anordnung der Ausrichtbereiche";

            // A weak reference does not keep the context alive, so a reader has to handle
            // TryGetTarget returning false.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        public ALI_InvalidOrderOfAlignmentRangesMessage(String Row, Object context, IEnumerable<String> selectionQueryList, Position<UInt32> pinPosition)
            : base(EvidenceMessageKind.ALI, StateAlignmentMessageKind.ALI_InvalidOrderOfAlignmentRanges, false)
        {
            this.AddParameter("Row", Row.ToString());
            this.Row = Row;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Ungültige Anordnung der Ausrichtbereiche";

            this.Context = new WeakReference<object>(context);
            // Each query is appended in the order the sequence yields it.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        /// <summary>
        /// Erstellt eine ALI_InvalidOrderOfAlignmentRangesMessage anhand gegebener Parameter
        /// </summary>
        /// <param name="pinPositions">ist NULL so werden vorhandene PinPositions gelöscht.</param>
        public ALI_InvalidOrderOfAlignmentRangesMessage(String Row, Object context, IEnumerable<String> selectionQueryList, IEnumerable<(UInt32?, UInt32, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.ALI, StateAlignmentMessageKind.ALI_InvalidOrderOfAlignmentRanges, false)
        {
            this.AddParameter("Row", Row.ToString());
            this.Row = Row;

            this.DevelopmentMessage = "Ungültige Anordnung der Ausrichtbereiche";

            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence clears any pins already on the list. An empty sequence adds nothing
            // and leaves them in place.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }
    }
}
