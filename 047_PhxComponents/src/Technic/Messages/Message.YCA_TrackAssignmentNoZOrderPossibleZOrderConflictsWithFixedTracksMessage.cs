using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Message that signals if the Z Order Conflicts with the fixed Track Assignment
/// </summary>
public sealed class YCA_TrackAssignmentNoZOrderPossibleZOrderConflictsWithFixedTracksMessage : EvidenceMessage
{
    /// <summary>
    /// Constructors that fill the infomation needed
    /// </summary>
    public YCA_TrackAssignmentNoZOrderPossibleZOrderConflictsWithFixedTracksMessage(Data.Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoZOrderPossibleZOrderConflictsWithFixedTracks, false)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // Warning that the z order cannot be met while keeping the fixed track assignment. One
        // pin, stored without control data, marks the position.
        this.DevelopmentMessage = "The Z Order Conflicts with the fixed Track Assignment";
    }

    /// <summary>
    /// Constructors that fill the infomation needed
    /// </summary>
    public YCA_TrackAssignmentNoZOrderPossibleZOrderConflictsWithFixedTracksMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)>? pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoZOrderPossibleZOrderConflictsWithFixedTracks, false)
    {
        if (pinPositions != null)
        {
            // Pins are added in the order the sequence yields them.
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Null pins leave the message with an empty pin list.
            this.BackReferencePins.PinPositions.Clear();
        }
        this.DevelopmentMessage = "The Z Order Conflicts with the fixed Track Assignment";
    }
}
