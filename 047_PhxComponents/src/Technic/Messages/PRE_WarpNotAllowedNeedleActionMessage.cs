using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message reported when needles driven to tuck height and staying there prevent knitting with tuck at the same time.
    /// </summary>
    public sealed class PRE_WarpNotAllowedNeedleActionMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_WarpNotAllowedNeedleActionMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQuery">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The optionally position of Pin node.</param>
        public PRE_WarpNotAllowedNeedleActionMessage(object context, string selectionQuery, Position<uint>? pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpNotAllowedNeedleAction, true)
        {
            // This type passes true as the third base argument in all constructors, as do the
            // plating colour and invalid-action error messages. Without a pin, only the selection
            // query links back.
            if (pinPosition is not null)
            {
                // The control data slot is null, since a single position carries none.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The same text is set in all three constructors and has to stay the same in each.
            DevelopmentMessage = "Werden Nadeln auf Fanghöhe ausgetrieben, die auf Fanghöhe stehen bleiben ist ein gleichzeitiges Stricken mit Fang nicht möglich.";
            // Held weakly, so the context is not kept alive by this message and may already be
            // collected.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_WarpNotAllowedNeedleActionMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The position of Pin node.</param>
        public PRE_WarpNotAllowedNeedleActionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpNotAllowedNeedleAction, true)
        {
            // Here the pin cannot be omitted, so exactly one pin entry is added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Werden Nadeln auf Fanghöhe ausgetrieben, die auf Fanghöhe stehen bleiben ist ein gleichzeitiges Stricken mit Fang nicht möglich.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_WarpNotAllowedNeedleActionMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPositions">The optional positions of Pin nodes.</param>
        public PRE_WarpNotAllowedNeedleActionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)>? pinPositions)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpNotAllowedNeedleAction, true)
        {
            DevelopmentMessage = "Werden Nadeln auf Fanghöhe ausgetrieben, die auf Fanghöhe stehen bleiben ist ein gleichzeitiges Stricken mit Fang nicht möglich.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                // Each tuple is added as passed, including a null x and its control data.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Null clears the pin list, so the message ends up with no pin entries at all.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
