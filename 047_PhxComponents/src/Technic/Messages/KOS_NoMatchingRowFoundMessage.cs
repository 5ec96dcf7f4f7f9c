using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Implements a message <see cref="ProcessUnitKnitToOppositeSideMessageKind.KOS_NoMatchingRowFound"/> informing that
    /// knitting-in to empty space modules require needle allocation search rows in front the knitting-in to empty space row.
    /// </summary>
    public sealed class KOS_NoMatchingRowFoundMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="pinPosition">Tested Pin Position.</param>
        /// <returns>Message</returns>
        public KOS_NoMatchingRowFoundMessage(Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_NoMatchingRowFound, true)
        {
            // Only the position is recorded, with a null kind. No parameters are added, which
            // matches a text without placeholders.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text is fixed and names no row or module, so the pin is what shows where the
            // search rows are missing.
            this.DevelopmentMessage = "Knitting-in to empty space modules require needle allocation search rows";
        }

        /// <summary>
        /// Constructs the message object.
        /// Generic version.
        /// </summary>
        /// <param name="pinPositions">Tested Pin Position.</param>
        /// <returns>Message</returns>
        public KOS_NoMatchingRowFoundMessage(IEnumerable<(uint? x, uint y, ControlDataKind? kind)> pinPositions)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_NoMatchingRowFound, true)
        {
            // Passing null clears the pin list. Tuples with a null x are added unchanged.
            if(pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
            this.DevelopmentMessage = "Knitting-in to empty space modules require needle allocation search rows";
        }
    }
}
