using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Implements a message <see cref="ProcessUnitKnitToOppositeSideMessageKind.KOS_KnittingElementForKnitToInterspaceNotFound"/> informing that
    /// in knitting elements that specify knitting in to interspace, require a knitting element for the needle allocation, that is not availabel.
    /// </summary>
    public sealed class KOS_KnittingElementForKnitToInterspaceNotFoundMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="pinPosition">Tested Pin Position.</param>
        /// <returns>Message</returns>
        public KOS_KnittingElementForKnitToInterspaceNotFoundMessage(Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_KnittingElementForKnitToInterspaceNotFound, true)
        {
            // The message carries no parameters, only the tested position with a null kind, and
            // the text has no placeholder.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The wording is fixed and does not record which element was sought, so the pin
            // position is the only pointer back into the pattern.
            this.DevelopmentMessage = "Knitting element for knitting-in to empty space not found!";
        }

        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="pinPositions">Tested Pin Position.</param>
        /// <returns>Message</returns>
        public KOS_KnittingElementForKnitToInterspaceNotFoundMessage(IEnumerable<(uint? x, uint y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_KnittingElementForKnitToInterspaceNotFound, true)
        {
            // A null sequence clears the pins instead of throwing. Each entry is otherwise added
            // with its kind, and its x may be null.
            if(pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "Knitting element for knitting-in to empty space not found!";
        }
    }
}
