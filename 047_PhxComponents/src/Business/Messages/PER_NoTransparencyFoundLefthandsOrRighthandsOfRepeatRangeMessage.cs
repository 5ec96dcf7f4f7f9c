/*
 * Defines the PER message for a module repeatable only vertically that has data to the left or
 * right of its repeat range; the base flag passed is true. All three constructors share one fixed
 * development text, wrap the context in a WeakReference<object>, and fill the selection-query and
 * pin back-reference collections. They differ only in accepting one query or a list, and an
 * optional pin, a required pin or a tuple sequence. No AddParameter call is made.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// In a repetition module that can only be repeated vertically, data are set to the left or right of the repetition area. That is not allowed. Transparent only.
    /// </summary>
    public sealed class PER_NoTransparencyFoundLefthandsOrRighthandsOfRepeatRangeMessage : EvidenceMessage
    {
        
        /// <summary>
        /// When pinPosition is null only the pin step is skipped; the context and the query are
        /// stored regardless.
        /// </summary>
        public PER_NoTransparencyFoundLefthandsOrRighthandsOfRepeatRangeMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoTransparencyFoundLefthandsOrRighthandsOfRepeatRange, true)
        {
            if (pinPosition is not null)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "In a repetition module that can only be repeated vertically, data are set to the left or right of the repetition area. That is not allowed. Transparent only.";
            // A weak reference leaves the context collectable, so later readers must check
            // TryGetTarget before using it.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        

        /// <summary>
        /// Exactly one pin is recorded, with MarkerKind null, and each query from the list is added
        /// in turn.
        /// </summary>
        public PER_NoTransparencyFoundLefthandsOrRighthandsOfRepeatRangeMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoTransparencyFoundLefthandsOrRighthandsOfRepeatRange, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "In a repetition module that can only be repeated vertically, data are set to the left or right of the repetition area. That is not allowed. Transparent only.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        

        /// <summary>
        /// Tuples from the sequence are added unchanged, including any null X or marker kind. A
        /// null sequence empties the pin list rather than throwing.
        /// </summary>
        public PER_NoTransparencyFoundLefthandsOrRighthandsOfRepeatRangeMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? MarkerKind)>? pinPositions) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoTransparencyFoundLefthandsOrRighthandsOfRepeatRange, true)
        {
            this.DevelopmentMessage = "In a repetition module that can only be repeated vertically, data are set to the left or right of the repetition area. That is not allowed. Transparent only.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => { this.BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
