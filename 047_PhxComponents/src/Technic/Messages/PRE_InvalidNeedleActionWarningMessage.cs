using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Warning message for an invalid needle action that makes the pattern unknittable.
    /// </summary>
    public sealed class PRE_InvalidNeedleActionWarningMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_InvalidNeedleActionWarningMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQuery">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The optionally position of Pin node.</param>
        public PRE_InvalidNeedleActionWarningMessage(object context, string selectionQuery, Position<uint>? pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_InvalidNeedleActionWarning, false)
        {
            // The text matches PRE_InvalidNeedleActionErrorMessage. This type differs only in its
            // message kind and in passing false as the third base argument.
            if (pinPosition is not null)
            {
                // Control data is null because Position gives only the two coordinates.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // This text is shared with the error variant and with the other two constructors here,
            // so edit them together.
            DevelopmentMessage = "Fehlerhafte Nadelaktion, Muster wird nicht strickbar sein.";
            // The weak reference means the message does not extend the context's lifetime.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_InvalidNeedleActionWarningMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The position of Pin node.</param>
        public PRE_InvalidNeedleActionWarningMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_InvalidNeedleActionWarning, false)
        {
            // The required position always produces one pin entry with null control data.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Fehlerhafte Nadelaktion, Muster wird nicht strickbar sein.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_InvalidNeedleActionWarningMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPositions">The optional positions of Pin nodes.</param>
        public PRE_InvalidNeedleActionWarningMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)>? pinPositions)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_InvalidNeedleActionWarning, false)
        {
            DevelopmentMessage = "Fehlerhafte Nadelaktion, Muster wird nicht strickbar sein.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                // Tuples keep a possibly null x and their control data as given.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null list removes every pin entry, so no pin back-reference remains.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
