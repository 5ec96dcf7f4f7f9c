/*
 * Represents the PRE evidence message for the check PRE_NoSecondStitchLength, with a fixed
 * developer text. Its constructors attach back-references by adding pin tuples to
 * BackReferencePins and selection query strings to BackReferenceStateSelections, both from the
 * base class. The context is stored as a WeakReference, so it can be collected while the message
 * still exists. The three overloads differ in query count and in whether the position is optional,
 * fixed or supplied as a list of tuples.
 */
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using Phx.Extensions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Sealed message; each constructor passes true as the third base argument.
    /// </summary>
    public sealed class PRE_NoSecondStitchLengthMessage : EvidenceMessage
    {
        /// <summary>
        /// When pinPosition is null, the pins are left alone and only the query is recorded.
        /// </summary>
        public PRE_NoSecondStitchLengthMessage(object context, string selectionQuery,
                                               Position<uint>? pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NoSecondStitchLength,
                       true)
        {
            // Behaviour stays null here, e.g. position (4, 30) becomes (4, 30, null).
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X,
                                                         pinPosition.Value.Y,
                                                         null));

            this.DevelopmentMessage = "Second stitch length found, but second stitch length is not available";
            // Held weakly, so the context may already be gone when the message is read.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }


        /// <summary>
        /// One pin tuple is always added, because this position cannot be null.
        /// </summary>
        public PRE_NoSecondStitchLengthMessage(object context, IEnumerable<string> selectionQueryList,
                                               Position<uint> pinPosition)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NoSecondStitchLength,
                       true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X,
                                                     pinPosition.Y,
                                                     null));

            this.DevelopmentMessage = "Second stitch length found, but second stitch length is not available";
            this.Context = new WeakReference<object>(context);

            // Each query goes through Add in enumeration order; an empty list adds none.
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }


        /// <summary>
        /// Stores caller-supplied tuples unchanged, the only way to record a Behaviour value or a
        /// null X.
        /// </summary>
        public PRE_NoSecondStitchLengthMessage(object context,
                                               IEnumerable<string> selectionQueryList,
                                               IEnumerable<(uint? X, uint Y, ControlDataKind? Behaviour)> pinPositions)
                : base(EvidenceMessageKind.PRE,
                       Phx.Components.Technic.Messages.CheckPreConditionsMessageKind.PRE_NoSecondStitchLength,
                       true)
        {
            // All three constructors set this same text, so keep them consistent.
            this.DevelopmentMessage = "Second stitch length found, but second stitch length is not available";
            this.Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // A null pinPositions clears the pins; selectionQueryList is enumerated without any
            // null check.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
