/*
 * Defines a YCA evidence message raised when the supplied Z order information contains at least
 * one circle, so no Z order can be built. Both constructors record where the problem lies as pin
 * positions and set a fixed development text. Unlike the MAC messages, they take no context or
 * selection queries, and the base receives false as its third argument.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message that signals if the Passed Z Order Information is at least one circle
    /// </summary>
    public sealed class YCA_TrackAssignmentNoZOrderPossibleAtLeastOneCircleExistsMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructors that fill the infomation needed
        /// </summary>
        public YCA_TrackAssignmentNoZOrderPossibleAtLeastOneCircleExistsMessage(Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoZOrderPossibleAtLeastOneCircleExists, false)
        {
            // A single position is stored with no control data kind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "The passed Z Order Information Contains at least one circle";
        }

        /// <summary>
        /// Constructors that fill the infomation needed
        /// </summary>
        public YCA_TrackAssignmentNoZOrderPossibleAtLeastOneCircleExistsMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)>? pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoZOrderPossibleAtLeastOneCircleExists, false)
        {
            // A null list clears the pins instead of adding any.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "The passed Z Order Information Contains at least one circle";
        }
    }
}
