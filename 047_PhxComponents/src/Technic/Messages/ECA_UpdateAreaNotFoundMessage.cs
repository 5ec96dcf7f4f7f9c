/*
 * Reports that an update area was not found during color arrangement expansion, passing false as
 * the base flag. It carries only pins and a fixed text, with no parameters, context or selection
 * queries.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class ECA_UpdateAreaNotFoundMessage : EvidenceMessage
{
    public ECA_UpdateAreaNotFoundMessage(Position<uint> pinPosition)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_UpdateAreaNotFound, false)
    {
        // Builds a single pin with a null ControlDataKind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Update area not found";
    }

    public ECA_UpdateAreaNotFoundMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_UpdateAreaNotFound, false)
    {
        // A null list clears the pins; a non-null list is appended in order.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
        DevelopmentMessage = "Update area not found";
    }
}
