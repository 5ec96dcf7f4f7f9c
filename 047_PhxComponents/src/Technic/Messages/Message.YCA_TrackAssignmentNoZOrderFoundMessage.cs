using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Message that signals that the Track Assignment was not possible because there were no Z Order Information
/// </summary>
public sealed class YCA_TrackAssignmentNoZOrderFoundMessage : EvidenceMessage
{
    /// <summary>
    /// Constructors that fill the infomation needed
    /// </summary>
    public YCA_TrackAssignmentNoZOrderFoundMessage(Data.Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoZOrderFound, false)
    {
        // Reported with Info kind, not Warning, and with false as the third base argument, unlike
        // the coverage and carrier messages.
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "The track assignment is not possible because no z ordering was found";
    }

    /// <summary>
    /// Constructors that fill the infomation needed
    /// </summary>
    public YCA_TrackAssignmentNoZOrderFoundMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)>? pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoZOrderFound, false)
    {
        if (pinPositions != null)
        {
            // Each entry keeps its own control data kind, which may be null.
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Null pins leave the list empty.
            this.BackReferencePins.PinPositions.Clear();
        }
        this.DevelopmentMessage = "The track assignment is not possible because no z ordering was found";
    }
}
