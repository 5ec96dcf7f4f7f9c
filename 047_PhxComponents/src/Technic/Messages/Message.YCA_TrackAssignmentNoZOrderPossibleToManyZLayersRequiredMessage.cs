using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

/// <summary>
/// Message that signals if the passed Z Order Information Needs more than 8 Z Layers
/// </summary>
public sealed class YCA_TrackAssignmentNoZOrderPossibleToManyZLayersRequiredMessage : EvidenceMessage
{
    /// <summary>
    /// Constructors that fill the infomation needed
    /// </summary>
    public YCA_TrackAssignmentNoZOrderPossibleToManyZLayersRequiredMessage(Data.Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoZOrderPossibleToManyZLayersRequired, false)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        // The limit of 8 z layers exists here only as text. Changing the limit means changing this
        // string in both constructors.
        this.DevelopmentMessage = "There are more than 8 Z Layers required";
    }

    /// <summary>
    /// Constructors that fill the infomation needed
    /// </summary>
    public YCA_TrackAssignmentNoZOrderPossibleToManyZLayersRequiredMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)>? pinPositions)
        : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoZOrderPossibleToManyZLayersRequired, false)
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
        this.DevelopmentMessage = "There are more than 8 Z Layers required";
    }
}
