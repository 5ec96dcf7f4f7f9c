using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Implements a message <see cref="ProcessUnitKnitToOppositeSideMessageKind.KOS_NoRangeMarkFound"/> informing that
    /// definition for range marks are required in the last knitting element before knit in to empty space.
    /// </summary>
    public sealed class KOS_NoRangeMarkFoundMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="pinPosition">Tested Pin Position.</param>
        /// <returns>Message</returns>
        public KOS_NoRangeMarkFoundMessage(Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_NoRangeMarkFound, true)
        {
            // This message adds no parameters, so its text has no placeholder and the position is
            // the only data it carries.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text concerns the start module and names no side. The left and right variants
            // differ only in naming a side.
            this.DevelopmentMessage = "Keine Reihenmarkierung für Einstricken in den Zwischenraum im Anfangsmodul gefunden";
        }

        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="pinPositions">Tested Pin Position.</param>
        /// <returns>Message</returns>
        public KOS_NoRangeMarkFoundMessage(IEnumerable<(uint? x, uint y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_NoRangeMarkFound, true)
        {
            // A null sequence clears the pins and leaves a message with no position. An empty
            // sequence adds nothing.
            if(pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "Keine Reihenmarkierung für Einstricken in den Zwischenraum im Anfangsmodul gefunden";
        }
    }
}
