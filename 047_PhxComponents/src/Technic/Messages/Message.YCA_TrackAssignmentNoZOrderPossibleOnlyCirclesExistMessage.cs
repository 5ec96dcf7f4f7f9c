/*
 * Defines a YCA evidence message for Z order information made up only of circles. One constructor
 * takes a single pin position, and the other takes a list of pins that may be null. Both then set
 * the same development text and pass false as the third base argument.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message that signals if the Passed Z Order Information Contains only circles
    /// </summary>
    public sealed class YCA_TrackAssignmentNoZOrderPossibleOnlyCirclesExistMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructors that fill the infomation needed
        /// </summary>
        public YCA_TrackAssignmentNoZOrderPossibleOnlyCirclesExistMessage(Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoZOrderPossibleOnlyCirclesExist, false)
        {
            // The X coordinate is widened to a nullable value and the control data slot is left
            // null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "The Passed Z Order Information contains only circles";
        }

        /// <summary>
        /// Constructors that fill the infomation needed
        /// </summary>
        public YCA_TrackAssignmentNoZOrderPossibleOnlyCirclesExistMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)>? pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoZOrderPossibleOnlyCirclesExist, false)
        {
            // When positions are given, each tuple is added unchanged, including its control data
            // kind.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "The Passed Z Order Information contains only circles";
        }
    }
}
