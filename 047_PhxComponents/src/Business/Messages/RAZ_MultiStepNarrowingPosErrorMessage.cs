/*
 * Builds a RAZ-kind evidence message for a step marker of a multi-step narrowing that lies outside
 * the valid range. It takes no parameters and no properties, only back reference pins from one
 * position or from a sequence. Its static development text follows the fixed kind pair passed to
 * the base.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class RAZ_MultiStepNarrowingPosErrorMessage : EvidenceMessage
{
    /// <summary>
    /// Class represents a cumulated multi narrowing marker error message
    /// </summary>
    /// <param name="pinPosition">Back reference position</param>
    public RAZ_MultiStepNarrowingPosErrorMessage(Position<uint> pinPosition) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiStepNarrowingPosError, false)
    {
        // The single pin takes X and Y from the position and a null Kind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Stufenmarkierung ist außerhalb des gültigen Bereichs";
    }

    /// <summary>
    /// Each supplied tuple is added as is, so pins may keep a null X or a Kind.
    /// </summary>
    public RAZ_MultiStepNarrowingPosErrorMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_MultiStepNarrowingPosError, false)
    {
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Null input is accepted and leaves no pins on the message.
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = "Stufenmarkierung ist außerhalb des gültigen Bereichs";
    }
}
