/*
 * Produces the PRE evidence message that 'FlexPly' is allowed only with a stitch and is removed
 * for the other needle actions. The three constructors share the base call with the
 * PRE_FlexPlyOnlyStitch kind and set the German development text. They also wrap the context and
 * record selection queries and pins as back references.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

#nullable enable

namespace Phx.Components.Technic.Messages;

public sealed class PRE_FlexPlyOnlyStitchMessage : EvidenceMessage
{
    public PRE_FlexPlyOnlyStitchMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyOnlyStitch, false)
    {
        // A null pin adds nothing; a given position becomes one tuple (X, Y, null).
        if (pinPosition != null)
        {
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "'FlexPly' ist nur bei Masche erlaubt. 'FlexPly' wird bei den anderen Nadelaktionen entfernt.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_FlexPlyOnlyStitchMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyOnlyStitch, false)
    {
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));
        // Unlike the other files, this overload sets the text directly after the pin with no
        // separating step, but the same values end up on the message.
        DevelopmentMessage = "'FlexPly' ist nur bei Masche erlaubt. 'FlexPly' wird bei den anderen Nadelaktionen entfernt.";
        Context = new(context);
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
    }

    public PRE_FlexPlyOnlyStitchMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>>? pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlyOnlyStitch, false)
    {
        DevelopmentMessage = "'FlexPly' ist nur bei Masche erlaubt. 'FlexPly' wird bei den anderen Nadelaktionen entfernt.";
        Context = new(context);
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        // Supplied tuples are added one by one, each keeping its own X, Y and ControlDataKind; a
        // null sequence clears the pin collection instead.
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
