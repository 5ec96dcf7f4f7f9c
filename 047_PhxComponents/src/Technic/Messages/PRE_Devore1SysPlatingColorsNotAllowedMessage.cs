using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message reported when plating colors are used together with 'Devore 1 systemig'.
    /// </summary>
    public sealed class PRE_Devore1SysPlatingColorsNotAllowedMessage : EvidenceMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysPlatingColorsNotAllowedMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQuery">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The optionally position of Pin node.</param>
        public PRE_Devore1SysPlatingColorsNotAllowedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysPlatingColorsNotAllowed, true)
        {
            // Like the warp and invalid-action error messages, this type passes true as the third
            // base argument in every constructor. The other Devore messages pass false.
            if (pinPosition is not null)
            {
                // Control data is null because the position holds only coordinates.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The same text appears in all three constructors and must be changed in all of them.
            DevelopmentMessage = "Bei 'Devore 1 systemig' sind keine Plattierfarben erlaubt.";
            // Weakly held, so the context can be collected while this message still exists.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysPlatingColorsNotAllowedMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPosition">The position of Pin node.</param>
        public PRE_Devore1SysPlatingColorsNotAllowedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysPlatingColorsNotAllowed, true)
        {
            // The pin is required here, so one entry is always added, unlike the optional-pin
            // constructor.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Bei 'Devore 1 systemig' sind keine Plattierfarben erlaubt.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PRE_Devore1SysPlatingColorsNotAllowedMessage"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="selectionQueryList">Query to find items. See <see cref="PatternAccess"/> for a list of supported queries.</param>
        /// <param name="pinPositions">The optional positions of Pin nodes.</param>
        public PRE_Devore1SysPlatingColorsNotAllowedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)>? pinPositions)
              : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_Devore1SysPlatingColorsNotAllowed, true)
        {
            DevelopmentMessage = "Bei 'Devore 1 systemig' sind keine Plattierfarben erlaubt.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions is not null)
            {
                // Tuples are taken as given, keeping a null x and their control data.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null list clears the pin list completely, so the message carries no pin links.
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
