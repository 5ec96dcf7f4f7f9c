/*
 * Creates the PRE evidence message warning that with 'FlexPly' at most two plating colours are
 * recommended. The constructors differ only in how back references arrive. One takes a single
 * query with an optional pin, one takes several queries with one required pin, and one takes
 * several queries with a ready-made list of pin tuples. The kind, text and wrapped context are the
 * same in all three.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

#nullable enable

namespace Phx.Components.Technic.Messages;

public sealed class PRE_FlexPlyNumberOfPlatingColorsMessage : EvidenceMessage
{
    public PRE_FlexPlyNumberOfPlatingColorsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyNumberOfPlatingColors, false)
    {
        if (pinPosition != null)
        {
            // The tuple takes X and Y from the position and null as its ControlDataKind.
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Bei 'FlexPly' werden maximal 2 Plattierfarben empfohlen.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_FlexPlyNumberOfPlatingColorsMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyNumberOfPlatingColors, false)
    {
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Bei 'FlexPly' werden maximal 2 Plattierfarben empfohlen.";
        Context = new(context);
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
    }

    public PRE_FlexPlyNumberOfPlatingColorsMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>>? pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyNumberOfPlatingColors, false)
    {
        DevelopmentMessage = "Bei 'FlexPly' werden maximal 2 Plattierfarben empfohlen.";
        Context = new(context);
        // Queries are added in the order the list yields them, before any pins in this overload.
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        if (pinPositions != null)
        {
            // Tuples are added as given, so entries may carry a null X or a ControlDataKind, which
            // the single-position overloads never set.
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
    }
}
