/*
 * Builds the PRE evidence message stating that with 'FlexPly' a row may contain only floats and
 * stitches. A caller picks a constructor by what it has located: a single selection query with an
 * optional pin, a query list with one pin, or a query list with a prepared pin list. Each
 * constructor sets the same kind and text, wraps the context object in a new Context, and fills
 * the back-reference collections for pattern state selections and pins.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

#nullable enable

namespace Phx.Components.Technic.Messages;

public sealed class PRE_FlexPlyOnlyFloatAndStitchInRowAllowedMessage : EvidenceMessage
{
    public PRE_FlexPlyOnlyFloatAndStitchInRowAllowedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyOnlyFloatAndStitchInRowAllowed, false)
    {
        if (pinPosition != null)
        {
            // Only the position's X and Y go into the tuple; its ControlDataKind is null.
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Bei 'FlexPly' ist in der Reihe nur Flottung und Masche erlaubt.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_FlexPlyOnlyFloatAndStitchInRowAllowedMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyOnlyFloatAndStitchInRowAllowed, false)
    {
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Bei 'FlexPly' ist in der Reihe nur Flottung und Masche erlaubt.";
        Context = new(context);
        // Passing Add as a method group has the same effect as the lambda used in the other
        // overloads.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PRE_FlexPlyOnlyFloatAndStitchInRowAllowedMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>>? pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyOnlyFloatAndStitchInRowAllowed, false)
    {
        DevelopmentMessage = "Bei 'FlexPly' ist in der Reihe nur Flottung und Masche erlaubt.";
        Context = new(context);
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        // When pinPositions is null, PinPositions is cleared, so the message ends up with no pins
        // at all.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
    }
}
