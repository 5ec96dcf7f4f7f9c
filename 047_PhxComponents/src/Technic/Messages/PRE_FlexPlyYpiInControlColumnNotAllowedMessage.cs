/*
 * Builds the PRE evidence message that with 'FlexPly' no YPI is allowed in the control column.
 * Every constructor calls the base with the PRE kind, PRE_FlexPlyYpiInControlColumnNotAllowed and
 * false. Each then sets the German development text and wraps the context object in a new Context.
 * Back references are filled from the arguments: selection queries go to
 * BackReferenceStateSelections, and pins go to BackReferencePins as (X, Y, ControlDataKind)
 * tuples.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

#nullable enable

namespace Phx.Components.Technic.Messages;

public sealed class PRE_FlexPlyYpiInControlColumnNotAllowedMessage : EvidenceMessage
{
    public PRE_FlexPlyYpiInControlColumnNotAllowedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyYpiInControlColumnNotAllowed, false)
    {
        if (pinPosition != null)
        {
            // Because Position<uint> is a struct, Value unwraps it after the null check; the
            // ControlDataKind slot is set to null.
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Bei 'FlexPly' ist kein YPI in der Steuerspalte erlaubt.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_FlexPlyYpiInControlColumnNotAllowedMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyYpiInControlColumnNotAllowed, false)
    {
        // The pin is added unconditionally, before the queries, because the position cannot be
        // null here.
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Bei 'FlexPly' ist kein YPI in der Steuerspalte erlaubt.";
        Context = new(context);
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
    }

    public PRE_FlexPlyYpiInControlColumnNotAllowedMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>>? pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyYpiInControlColumnNotAllowed, false)
    {
        DevelopmentMessage = "Bei 'FlexPly' ist kein YPI in der Steuerspalte erlaubt.";
        Context = new(context);
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        // A null pin list leaves PinPositions empty through Clear; an empty list adds nothing and
        // leaves the collection as it was.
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
