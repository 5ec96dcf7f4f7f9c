/*
 * Builds a RAZ-kind evidence message for a border element reference that cannot be found. It adds
 * no parameters or properties. The back reference pins are filled from one position or from a
 * tuple sequence.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class RAZ_WrongBorderElementMessage : EvidenceMessage
{
    /// <summary>
    /// Class represents a wrong border KE error message
    /// </summary>
    /// <param name="pinPosition">Back reference position</param>
    public RAZ_WrongBorderElementMessage(Position<uint> pinPosition) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_WrongBorderElement, false)
    {
        // X converts to uint? in the tuple and Kind is null.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Border element reference not found";
    }

    /// <summary>
    /// Adds each tuple as given, including any Kind.
    /// </summary>
    public RAZ_WrongBorderElementMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_WrongBorderElement, false)
    {
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // With null input the list is cleared, so no pins remain.
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = "Border element reference not found";
    }
}
