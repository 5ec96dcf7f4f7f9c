using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Error message for an invalid needle action that makes the pattern unknittable.
    /// </summary>
    public sealed class PRE_InvalidNeedleActionErrorMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_InvalidNeedleActionErrorMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQuery">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The optionally position of Pin node.</param>
        public PRE_InvalidNeedleActionErrorMessage(object context, string selectionQuery, Position<uint>? pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_InvalidNeedleActionError, true)
        {
            // This type passes true as the third base argument, whereas
            // PRE_InvalidNeedleActionWarningMessage passes false with the same text. A missing pin
            // leaves only the selection query.
            if (pinPosition is not null)
            {
                // Control data stays null, since a single position carries only X and Y.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // Identical to the warning variant's text and set in all three constructors, so change
            // them together.
            DevelopmentMessage = "Fehlerhafte Nadelaktion, Muster wird nicht strickbar sein.";
            // Weakly referenced, so the context may be collected while this message is still
            // around.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_InvalidNeedleActionErrorMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The position of Pin node.</param>
        public PRE_InvalidNeedleActionErrorMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_InvalidNeedleActionError, true)
        {
            // The pin is required in this overload, so one entry is always added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Fehlerhafte Nadelaktion, Muster wird nicht strickbar sein.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_InvalidNeedleActionErrorMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPositions">The optional positions of Pin nodes.</param>
        public PRE_InvalidNeedleActionErrorMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)>? pinPositions)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_InvalidNeedleActionError, true)
        {
            DevelopmentMessage = "Fehlerhafte Nadelaktion, Muster wird nicht strickbar sein.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                // Entries are added unchanged, keeping a null x and the caller's control data.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Clearing on null leaves the message with no pin back-references at all.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
