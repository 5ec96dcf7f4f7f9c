using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Implements a message <see cref="ProcessUnitKnitToOppositeSideMessageKind.KOS_NoRangeMarkLeftFound"/> informing that
    /// definition for range marks are required in the last knitting element before knit in to empty space.
    /// </summary>
    public sealed class KOS_NoRangeMarkLeftFoundMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="pinPosition">Tested Pin Position.</param>
        /// <returns>Message</returns>
        public KOS_NoRangeMarkLeftFoundMessage(Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_NoRangeMarkLeftFound, true)
        {
            // Stores one pin with a null kind and no parameters, so the text has no placeholder to
            // fill.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // Differs from the side-neutral and right-hand messages only in naming the left side.
            // Keep the three texts aligned.
            this.DevelopmentMessage = "Keine Reihenmarkierung für Einstricken in den Zwischenraum von links im Anfangsmodul gefunden";
        }

        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="pinPositions">Tested Pin Position.</param>
        /// <returns>Message</returns>
        public KOS_NoRangeMarkLeftFoundMessage(IEnumerable<(uint? x, uint y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_NoRangeMarkLeftFound, true)
        {
            // A null sequence clears the pins rather than throwing. Otherwise entries keep their
            // given kinds and order.
            if(pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "Keine Reihenmarkierung für Einstricken in den Zwischenraum von links im Anfangsmodul gefunden";
        }
    }
}
