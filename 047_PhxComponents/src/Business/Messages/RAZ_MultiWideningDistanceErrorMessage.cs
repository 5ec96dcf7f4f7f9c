/*
 * Builds a RAZ-kind evidence message for a multi-widening that cannot be inserted because its
 * range is too small. It records no parameters or properties, only back reference pins from a
 * single position or a sequence. The text has a {0} row placeholder that this class does not fill.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class RAZ_MultiWideningDistanceErrorMessage : EvidenceMessage
{
    /// <summary>
    /// Class represents a multi widening distance error message
    /// </summary>
    /// <param name="pinPosition">Back reference position</param>
    public RAZ_MultiWideningDistanceErrorMessage(Position<uint> pinPosition) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiWideningDistanceError, false)
    {
        // Stores X and Y from the position with a null Kind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Row {0}: Cannot insert multiwidening, the range is to small";
    }

    /// <summary>
    /// Adds the caller's tuples as given, keeping any Kind or null X.
    /// </summary>
    public RAZ_MultiWideningDistanceErrorMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiWideningDistanceError, false)
    {
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // With null input the message carries an emptied pin list.
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = "Row {0}: Cannot insert multiwidening, the range is to small";
    }
}
