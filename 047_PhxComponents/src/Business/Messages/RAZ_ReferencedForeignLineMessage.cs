/*
 * Builds a RAZ-kind evidence message for a shape element that references a line that is not there.
 * Only the back reference pins differ between the constructors, one taking a single position and
 * the other a sequence. No parameters or properties are added.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class RAZ_ReferencedForeignLineMessage : EvidenceMessage
{
    /// <summary>
    /// Class represents a missing target line reference error message
    /// </summary>
    /// <param name="pinPosition">Back reference position</param>
    public RAZ_ReferencedForeignLineMessage(Position<uint> pinPosition) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_ReferencedForeignLine, false)
    {
        // The tuple gets a null Kind because a Position has none.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Missing line in shape element (GKS Business Error)";
    }

    /// <summary>
    /// Copies every supplied tuple as is.
    /// </summary>
    public RAZ_ReferencedForeignLineMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_ReferencedForeignLine, false)
    {
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // A null sequence does not throw; the pin list is cleared instead.
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = "Missing line in shape element (GKS Business Error)";
    }
}
