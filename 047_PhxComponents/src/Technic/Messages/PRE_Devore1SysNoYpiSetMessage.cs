using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message reported when yarn carriers have no YPI value while 'Devore 1 systemig' is used.
    /// </summary>
    public sealed class PRE_Devore1SysNoYpiSetMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysNoYpiSetMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQuery">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The optionally position of Pin node.</param>
        public PRE_Devore1SysNoYpiSetMessage(object context, string selectionQuery, Position<uint>? pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNoYpiSet, false)
        {
            // An absent pin is skipped, and the selection query then becomes the only
            // back-reference.
            if (pinPosition is not null)
            {
                // Only X and Y are known from a Position, so control data is null.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // Identical text is set in each constructor, so edit all three together.
            DevelopmentMessage = "Bei 'Devore 1 systemig' benötigen Fadenführer einen YPI-Wert.";
            // The weak reference keeps the message from holding the context alive, and the target
            // may be gone when it is read.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysNoYpiSetMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The position of Pin node.</param>
        public PRE_Devore1SysNoYpiSetMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNoYpiSet, false)
        {
            // Because the position is mandatory, this overload always records one pin.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Bei 'Devore 1 systemig' benötigen Fadenführer einen YPI-Wert.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysNoYpiSetMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPositions">The optional positions of Pin nodes.</param>
        public PRE_Devore1SysNoYpiSetMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)>? pinPositions)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysNoYpiSet, false)
        {
            DevelopmentMessage = "Bei 'Devore 1 systemig' benötigen Fadenführer einen YPI-Wert.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                // Entries are added unchanged, so a null x and the given control data survive.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // With a null list the pin list is cleared, leaving no pin back-references.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
