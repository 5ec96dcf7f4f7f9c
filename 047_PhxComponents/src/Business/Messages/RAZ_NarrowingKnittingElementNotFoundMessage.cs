/*
 * Builds a RAZ-kind evidence message for a narrowing whose knitting element cannot be found. It
 * stores no parameters or properties; only the back reference pins vary, coming from a single
 * position or a tuple sequence. The development text keeps {0} and {1} placeholders that this
 * class does not fill.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

public sealed class RAZ_NarrowingKnittingElementNotFoundMessage : EvidenceMessage
{
    /// <summary>
    /// Class represents a narrowing KE not found error message
    /// </summary>
    /// <param name="pinPosition">Back reference position</param>
    public RAZ_NarrowingKnittingElementNotFoundMessage(Position<uint> pinPosition) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_NarrowingKnittingElementNotFound, false)
    {
        // A lone position becomes one tuple with X widened to uint? and Kind null.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Knitting element missing for narrowing: ShapeLine #{0} => KE/NA {1}";
    }

    /// <summary>
    /// Each tuple is added unchanged, with its own X, Y and Kind.
    /// </summary>
    public RAZ_NarrowingKnittingElementNotFoundMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions) :
        base(EvidenceMessageKind.RAZ, ShapeToFormMessageKind.RAZ_NarrowingKnittingElementNotFound, false)
    {
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Null input is accepted and leaves the message without pins.
            BackReferencePins.PinPositions.Clear();
        }
        DevelopmentMessage = "Knitting element missing for narrowing: ShapeLine #{0} => KE/NA {1}";
    }
}
