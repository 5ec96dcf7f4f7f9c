/*
 * Defines the PER message raised when a module repeatable only in width has data above or below
 * its repeat range; it passes true as its base flag. Its three constructors set a fixed
 * development text, keep the context through a weak reference, and attach selection queries and
 * pin back-references. They differ only in how queries and pins are supplied, and no parameters
 * are registered, so the text has nothing to substitute.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// In a repetition module that can only be repeated in width, data is set below or above the repetition area. That is not allowed. Transparent only..
    /// </summary>
    public sealed class PER_NoTransparencyFoundAboveOrBelowOfRepeatRangeMessage : EvidenceMessage
    {
        
        /// <summary>
        /// A null pinPosition adds no pin, but the context and the single query are still recorded.
        /// </summary>
        public PER_NoTransparencyFoundAboveOrBelowOfRepeatRangeMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoTransparencyFoundAboveOrBelowOfRepeatRange, true)
        {
            if (pinPosition is not null)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "In a repetition module that can only be repeated in width, data is set below or above the repetition area. That is not allowed. Transparent only..";
            // Held weakly, so the message does not keep the context alive; a reader may find the
            // target already collected.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        

        /// <summary>
        /// Requires a pin: one tuple with a null MarkerKind is added, plus every query in the list.
        /// </summary>
        public PER_NoTransparencyFoundAboveOrBelowOfRepeatRangeMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoTransparencyFoundAboveOrBelowOfRepeatRange, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "In a repetition module that can only be repeated in width, data is set below or above the repetition area. That is not allowed. Transparent only..";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        

        /// <summary>
        /// Queries are added before pins. A null pin sequence empties the pin list, so the message
        /// then refers to states only through its selection queries.
        /// </summary>
        public PER_NoTransparencyFoundAboveOrBelowOfRepeatRangeMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? MarkerKind)>? pinPositions) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoTransparencyFoundAboveOrBelowOfRepeatRange, true)
        {
            this.DevelopmentMessage = "In a repetition module that can only be repeated in width, data is set below or above the repetition area. That is not allowed. Transparent only..";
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
