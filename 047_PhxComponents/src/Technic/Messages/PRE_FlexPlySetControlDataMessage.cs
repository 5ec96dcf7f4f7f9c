/*
 * Creates the PRE evidence message reporting that the needle symbol 'Motiffaden' was found and the
 * system function 'FlexPly' is being set. Its text announces a setting being applied instead of
 * naming a rule that was broken. Each constructor passes the PRE kind and
 * PRE_FlexPlySetControlData to the base, wraps the context, and stores selection queries and pin
 * back references.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

#nullable enable

namespace Phx.Components.Technic.Messages;

public sealed class PRE_FlexPlySetControlDataMessage : EvidenceMessage
{
    public PRE_FlexPlySetControlDataMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlySetControlData, false)
    {
        if (pinPosition != null)
        {
            // Only X and Y are taken from the position; the ControlDataKind slot of the tuple
            // stays null.
            BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Nadelsymbol 'Motiffaden' gefunden, Systemfunktion 'FlexPly' wird gesetzt.";
        Context = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_FlexPlySetControlDataMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlySetControlData, false)
    {
        BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Nadelsymbol 'Motiffaden' gefunden, Systemfunktion 'FlexPly' wird gesetzt.";
        Context = new(context);
        // Each query in the list is appended after the single pin has been recorded.
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
    }

    public PRE_FlexPlySetControlDataMessage(
        object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>>? pinPositions)
        : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_FlexPlySetControlData, false)
    {
        DevelopmentMessage = "Nadelsymbol 'Motiffaden' gefunden, Systemfunktion 'FlexPly' wird gesetzt.";
        Context = new(context);
        selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        // A null argument yields an emptied pin list, whereas a non-null list, even an empty one,
        // just appends its tuples.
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
