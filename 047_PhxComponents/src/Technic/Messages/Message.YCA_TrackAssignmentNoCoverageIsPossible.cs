using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Message that signals that the Track Assignment was not possible because there were no coverage
/// </summary>
public sealed class YCA_TrackAssignmentNoCoverageOfTracksPossibleMessage : EvidenceMessage
{
    /// <summary>
    /// Constructors that fill the infomation needed
    /// </summary>
    public YCA_TrackAssignmentNoCoverageOfTracksPossibleMessage(Data.Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoCoverageOfTracksPossible, true)
    {
        // One pin, stored without control data, marks where no track coverage was found.
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "The track assignment is not possible because no coverage of the tracks was found";
    }

    /// <summary>
    /// Constructors that fill the infomation needed
    /// </summary>
    public YCA_TrackAssignmentNoCoverageOfTracksPossibleMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)>? pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoCoverageOfTracksPossible, true)
    {
        // Pins are added in the order the sequence yields them.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Null leaves the pin list empty, and the warning is still issued.
            this.BackReferencePins.PinPositions.Clear();
        }
        this.DevelopmentMessage = "The track assignment is not possible because no coverage of the tracks was found";
    }
}
