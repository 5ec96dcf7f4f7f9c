/*
 * Defines the PER message for a module repeatable in both height and width that has data outside
 * its repeat range; it passes true to the base constructor. Its three constructors set a fixed
 * development text, keep the context only weakly, and add selection queries and pin
 * back-references. The overloads vary only in the query and pin inputs they accept; no parameters
 * are registered.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// In a repetition module that can be repeated in height and width simultaneously, there are data outside the repetition area. This is not allowed. Transparent only.
    /// </summary>
    public sealed class PER_NoTransparencyFoundOutsideOfRepeatRangeMessage : EvidenceMessage
    {
        
        /// <summary>
        /// A null pinPosition means no pin is added; the single selection query and the context are
        /// still set.
        /// </summary>
        public PER_NoTransparencyFoundOutsideOfRepeatRangeMessage(object context, string selectionQuery, Position<uint>? pinPosition) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoTransparencyFoundOutsideOfRepeatRange, true)
        {
            if (pinPosition is not null)
            {
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "In a repetition module, which can be repeated in height and width, data are set outside the repetition range. That is not allowed. Transparent only.";
            // Stored as a weak reference, so the context may be collected while the message still
            // exists.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }
        

        /// <summary>
        /// The pin is mandatory here and becomes a single tuple with no marker kind; all queries in
        /// the list are added.
        /// </summary>
        public PER_NoTransparencyFoundOutsideOfRepeatRangeMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoTransparencyFoundOutsideOfRepeatRange, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "In a repetition module, which can be repeated in height and width, data are set outside the repetition range. That is not allowed. Transparent only.";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }
        

        /// <summary>
        /// With a null pin sequence the pin list is emptied, leaving only the selection queries to
        /// locate the problem. Otherwise each tuple is added as supplied.
        /// </summary>
        public PER_NoTransparencyFoundOutsideOfRepeatRangeMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? MarkerKind)>? pinPositions) : base(                                   EvidenceMessageKind.PER, PatternElementRepetitionMessageKind.PER_NoTransparencyFoundOutsideOfRepeatRange, true)
        {
            this.DevelopmentMessage = "In a repetition module, which can be repeated in height and width, data are set outside the repetition range. That is not allowed. Transparent only.";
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
