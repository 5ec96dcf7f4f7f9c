using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message reported when 'Devore 1 systemig' is not supported on the rear needle bed and is removed from the needle actions.
    /// </summary>
    public sealed class PRE_Devore1SysNotSupportedBySystemRearMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysNotSupportedBySystemRearMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQuery">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The optionally position of Pin node.</param>
        public PRE_Devore1SysNotSupportedBySystemRearMessage(object context, string selectionQuery, Position<uint>? pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNotSupportedBySystemRear, false)
        {
            // The pin is optional here. Without one, the message links back only through the
            // single selection query.
            if (pinPosition is not null)
            {
                // A Position carries only the two coordinates, so the control data element of the
                // tuple is always null.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The same German text is set in all three constructors, so a change has to be made in
            // each.
            DevelopmentMessage = "'Devore 1 systemig' wird von diesem System auf dem hinteren Nadelbett nicht unterstützt, 'Devore 1 systemig' wird daher bei den Nadelaktionen entfernt.";
            // Held weakly, so the message does not keep the context alive. Readers must expect the
            // target to have been collected.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysNotSupportedBySystemRearMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The position of Pin node.</param>
        public PRE_Devore1SysNotSupportedBySystemRearMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNotSupportedBySystemRear, false)
        {
            // Unlike the first constructor, the pin is required here, so exactly one pin entry
            // with null control data is always added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "'Devore 1 systemig' wird von diesem System auf dem hinteren Nadelbett nicht unterstützt, 'Devore 1 systemig' wird daher bei den Nadelaktionen entfernt.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysNotSupportedBySystemRearMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPositions">The optional positions of Pin nodes.</param>
        public PRE_Devore1SysNotSupportedBySystemRearMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)>? pinPositions)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNotSupportedBySystemRear, false)
        {
            DevelopmentMessage = "'Devore 1 systemig' wird von diesem System auf dem hinteren Nadelbett nicht unterstützt, 'Devore 1 systemig' wird daher bei den Nadelaktionen entfernt.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                // Tuples are added as given, so a null x and the caller's control data are kept.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Clear empties the pin list, so a null list leaves no pin back-reference at all,
                // including any already present.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
