/*
 * Creates the PRE evidence message stating that with 'FlexPly' no weft yarn carrier is allowed.
 * The constructors cover three call shapes: one query with an optional pin, many queries with one
 * pin, and many queries with a pin list. Each sets the PRE_FlexPlyWeftYcNotAllowed kind and German
 * text, wraps the context, and records the back references.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

#nullable enable

namespace Phx.Components.Technic.Messages;

public sealed class PRE_FlexPlyWeftYcNotAllowedMessage : EvidenceMessage
{
    public PRE_FlexPlyWeftYcNotAllowedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyWeftYcNotAllowed, false)
    {
        if (pinPosition != null)
        {
            // A given position becomes one pin tuple whose ControlDataKind is null; without one,
            // only the query is stored.
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Bei 'FlexPly' ist kein Schussfadenführer erlaubt.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_FlexPlyWeftYcNotAllowedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyWeftYcNotAllowed, false)
    {
        // This overload requires a position, so one pin tuple is always added.
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Bei 'FlexPly' ist kein Schussfadenführer erlaubt.";
        Context = new(context);
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
    }

    public PRE_FlexPlyWeftYcNotAllowedMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>>? pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyWeftYcNotAllowed, false)
    {
        DevelopmentMessage = "Bei 'FlexPly' ist kein Schussfadenführer erlaubt.";
        Context = new(context);
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        // With a null pin list the collection is cleared; a non-null list contributes its tuples
        // unchanged, including any null X or set ControlDataKind.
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
