using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Message that signals if the passed Z Order Information contains a yarn carrier fixed to track that is greater than 7
/// </summary>
public sealed class YCA_TrackAssignmentNoZOrderPossibleYarnCarrierFixedToNonExistentTrackMessage : EvidenceMessage
{
    /// <summary>
    /// Constructors that fill the infomation needed
    /// </summary>
    public YCA_TrackAssignmentNoZOrderPossibleYarnCarrierFixedToNonExistentTrackMessage(Data.Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoZOrderPossibleYarnCarrierFixedToNonExistentTrack, false)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // The bound of 7 exists here only as text. Changing it means changing this string in both
        // constructors.
        this.DevelopmentMessage = "A Yarn Carrier is assinged to a fixed track that is greater than 7";
    }

    /// <summary>
    /// Constructors that fill the infomation needed
    /// </summary>
    public YCA_TrackAssignmentNoZOrderPossibleYarnCarrierFixedToNonExistentTrackMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)>? pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoZOrderPossibleYarnCarrierFixedToNonExistentTrack, false)
    {
        if (pinPositions != null)
        {
            // Pins are added in the order the sequence yields them, with their control data kind.
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Null pins leave the message with an empty pin list.
            this.BackReferencePins.PinPositions.Clear();
        }
        this.DevelopmentMessage = "A Yarn Carrier is assinged to a fixed track that is greater than 7";
    }
}
