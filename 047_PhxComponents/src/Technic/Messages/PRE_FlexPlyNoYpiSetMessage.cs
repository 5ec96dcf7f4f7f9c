/*
 * Builds a precondition (PRE) evidence message reporting that, with 'FlexPly', yarn carriers need
 * a YPI value. Each of the three constructors passes the same message kind and German development
 * text to the message. Each also wraps the given context and records back references: state
 * selection queries, and pin positions stored as tuples. When a constructor takes a single
 * position, the third tuple element, the ControlDataKind, is left null.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

#nullable enable

namespace Phx.Components.Technic.Messages;

public sealed class PRE_FlexPlyNoYpiSetMessage : EvidenceMessage
{
    public PRE_FlexPlyNoYpiSetMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyNoYpiSet, false)
    {
        // Position<uint> is a nullable struct here, so a missing pin adds no back-reference pin,
        // while the selection query is still recorded.
        if (pinPosition != null)
        {
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Bei 'FlexPly' benötigen Fadenführer einen YPI-Wert.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_FlexPlyNoYpiSetMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyNoYpiSet, false)
    {
        // In this overload the position is not nullable, so one pin tuple is always added before
        // the queries.
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Bei 'FlexPly' benötigen Fadenführer einen YPI-Wert.";
        Context = new(context);
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
    }

    public PRE_FlexPlyNoYpiSetMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>>? pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyNoYpiSet, false)
    {
        DevelopmentMessage = "Bei 'FlexPly' benötigen Fadenführer einen YPI-Wert.";
        Context = new(context);
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        // A null list means "no pins": the pin collection is cleared rather than left as it was,
        // whereas an empty list simply adds nothing.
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
