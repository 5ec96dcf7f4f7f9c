/*
 * Defines the YCA evidence message that reports a successful track assignment and carries the pins
 * it applies to. Like the other YCA messages, it takes either one pin position or a nullable list
 * of pins and sets a fixed development text. Here the base receives true as its third argument, as
 * it also does for the no-coverage and too-many-carriers messages.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message that signals if a Track Assignement was Successful
    /// </summary>
    public sealed class YCA_TrackAssignmentOKMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructors that fill the infomation needed
        /// </summary>
        public YCA_TrackAssignmentOKMessage(Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentOK, true)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Track Assignement was Successfull";
        }


        /// <summary>
        /// Constructors that fill the infomation needed
        /// </summary>
        public YCA_TrackAssignmentOKMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)>? pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentOK, true)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // No list means the pin collection is emptied.
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Track Assignement was Successfull";
        }
    }
}
