using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message saying there doesn't exist one or more repeat rows for one or more pins in the module
    /// </summary>
    public sealed class KOS_NoRepeatRowFoundMessage : EvidenceMessage
    {
        /// <summary>
        /// Records a single pin; the control data slot stays null because only the X and Y
        /// coordinates are known here.
        /// </summary>
        public KOS_NoRepeatRowFoundMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_NoRepeatRowFound, true)
        {
            BackReferencePins.PinPositions.Add((pinPositionX: pinPosition.X, pinPositionY: pinPosition.Y, controlDataForPin: null));
            DevelopmentMessage = "Knitting-in to empty space modules require a repeat row";
        }


        /// <summary>
        /// Message saying there doesn't exist one or more repeat rows for one or more pins in the module
        /// </summary>
        public KOS_NoRepeatRowFoundMessage(IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KOS, ProcessUnitKnitToOppositeSideMessageKind.KOS_NoRepeatRowFound, true)
        {
            if (pinPositions != null)
            {
                // Appends every tuple as given, duplicates included, so the caller decides which
                // pins the message points back to.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null list leaves the message with no pin back-references rather than throwing.
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Knitting-in to empty space modules require a repeat row";
        }
    }
}
