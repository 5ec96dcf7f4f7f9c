using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Implements a message <see cref="ProcessUnitKnitToOppositeSideMessageKind.KOS_NoRangeMarkRightFound"/> informing that
    /// definition for range marks are required in the last knitting element before knit in to empty space.
    /// </summary>
    public sealed class KOS_NoRangeMarkRightFoundMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="pinPosition">Tested Pin Position.</param>
        /// <returns>Message</returns>
        public KOS_NoRangeMarkRightFoundMessage(Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_NoRangeMarkRightFound, true)
        {
            // One pin is stored with a null kind. There is no AddParameter call, so the text must
            // not contain placeholders.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // This is the right-hand counterpart of the left variant, and only the side in the
            // text differs.
            this.DevelopmentMessage = "Keine Reihenmarkierung für Einstricken in den Zwischenraum von rechts im Anfangsmodul gefunden";
        }

        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="pinPositions">Tested Pin Position.</param>
        /// <returns>Message</returns>
        public KOS_NoRangeMarkRightFoundMessage(IEnumerable<(uint? x, uint y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_NoRangeMarkRightFound, true)
        {
            // A null sequence clears the list instead of throwing, so the message may carry no
            // pins at all. Otherwise each entry is added with its kind.
            if(pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "Keine Reihenmarkierung für Einstricken in den Zwischenraum von rechts im Anfangsmodul gefunden";
        }
    }
}
