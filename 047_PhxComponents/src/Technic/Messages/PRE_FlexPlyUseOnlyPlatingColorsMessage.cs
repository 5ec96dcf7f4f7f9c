/*
 * Builds the PRE evidence message saying that with 'FlexPly' plating colours must be used. All
 * three constructors hand the PRE kind and PRE_FlexPlyUseOnlyPlatingColors to the base and set the
 * same German text. They wrap the caller's context object in a new Context value and then attach
 * back references: the selection queries and the pins to highlight.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

#nullable enable

namespace Phx.Components.Technic.Messages;

public sealed class PRE_FlexPlyUseOnlyPlatingColorsMessage : EvidenceMessage
{
    public PRE_FlexPlyUseOnlyPlatingColorsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyUseOnlyPlatingColors, false)
    {
        if (pinPosition != null)
        {
            // A pin is recorded only when a position was given, as the tuple (X, Y, null).
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Bei 'FlexPly' müssen Plattierfarben verwendet werden.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_FlexPlyUseOnlyPlatingColorsMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyUseOnlyPlatingColors, false)
    {
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Bei 'FlexPly' müssen Plattierfarben verwendet werden.";
        Context = new(context);
        // Queries are appended in list order, after the required pin.
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
    }

    public PRE_FlexPlyUseOnlyPlatingColorsMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>>? pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyUseOnlyPlatingColors, false)
    {
        DevelopmentMessage = "Bei 'FlexPly' müssen Plattierfarben verwendet werden.";
        Context = new(context);
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        if (pinPositions != null)
        {
            // Tuples keep whatever X, Y and ControlDataKind the caller put in; a null list clears
            // PinPositions instead.
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
    }
}
