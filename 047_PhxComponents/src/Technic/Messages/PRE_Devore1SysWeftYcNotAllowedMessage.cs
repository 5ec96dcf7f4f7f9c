using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message reported when a weft yarn carrier is used together with 'Devore 1 systemig'.
    /// </summary>
    public sealed class PRE_Devore1SysWeftYcNotAllowedMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysWeftYcNotAllowedMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQuery">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The optionally position of Pin node.</param>
        public PRE_Devore1SysWeftYcNotAllowedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysWeftYcNotAllowed, false)
        {
            // With no pin given, only the selection query ties the message to the pattern.
            if (pinPosition is not null)
            {
                // The third tuple element is null since a single Position supplies no control
                // data.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // All three constructors set this same text, so keep them in step when editing it.
            DevelopmentMessage = "Bei 'Devore 1 systemig' ist kein Schussfadenführer erlaubt.";
            // Stored as a weak reference, so the message never keeps the context alive, and the
            // target may later be missing.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysWeftYcNotAllowedMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The position of Pin node.</param>
        public PRE_Devore1SysWeftYcNotAllowedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysWeftYcNotAllowed, false)
        {
            // This overload always records exactly one pin, built from the required position.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Bei 'Devore 1 systemig' ist kein Schussfadenführer erlaubt.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysWeftYcNotAllowedMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPositions">The optional positions of Pin nodes.</param>
        public PRE_Devore1SysWeftYcNotAllowedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)>? pinPositions)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysWeftYcNotAllowed, false)
        {
            DevelopmentMessage = "Bei 'Devore 1 systemig' ist kein Schussfadenführer erlaubt.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                // Each tuple is copied in unchanged, including a null x and its control data.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Passing null empties the pin list instead of leaving it untouched.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
