using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message saying there doesn't exist one or more search rows for one or more pins in the module
    /// </summary>
    public sealed class KOS_NoSearchRowFoundMessage : EvidenceMessage
    {
        /// <summary>
        /// Records a single pin; the control data slot stays null because only the X and Y
        /// coordinates are known here.
        /// </summary>
        public KOS_NoSearchRowFoundMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_NoSearchRowFound, true)
        {
            BackReferencePins.PinPositions.Add((pinPositionX: pinPosition.X, pinPositionY: pinPosition.Y, controlDataForPin: null));
            DevelopmentMessage = "Knitting-in to empty space modules require a search row";
        }


        /// <summary>
        /// Message saying there doesn't exist one or more search rows for one or more pins in the module
        /// </summary>
        public KOS_NoSearchRowFoundMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_NoSearchRowFound, true)
        {
            if (pinPositions != null)
            {
                // Appends to whatever the base already holds, so duplicate positions in the input
                // are kept as separate entries.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null list leaves the message with no pin back-references rather than throwing.
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Knitting-in to empty space modules require a search row";
        }
    }
}
