/*
 * Produces the PRE_NotSunkenStitchNotPossible evidence message for a machine that lacks not-sunken
 * stitches, whose text says the flag is therefore removed from stitches. Every overload passes the
 * same kind and a false flag to the base, sets the text and a weakly referenced context, and fills
 * the selection query and pin back-reference lists. The input is one query with an optional pin, a
 * query list with one pin, or a query list with pin tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class PRE_NotSunkenStitchNotPossibleMessage : EvidenceMessage
{
    public PRE_NotSunkenStitchNotPossibleMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition) :
        base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenStitchNotPossible, false)
    {
        // The optional position adds a pin of (X, Y, null) only when present.
        if (pinPosition != null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

        DevelopmentMessage = "Maschine unterstützt keine 'Nicht kuliert Masche', 'Nicht kuliert' wird daher bei Maschen entfernt.";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_NotSunkenStitchNotPossibleMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition) :
        base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenStitchNotPossible, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Maschine unterstützt keine 'Nicht kuliert Masche', 'Nicht kuliert' wird daher bei Maschen entfernt.";
        // Holding the context weakly lets it be collected independently of the message.
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PRE_NotSunkenStitchNotPossibleMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions) :
        base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenStitchNotPossible, false)
    {
        DevelopmentMessage = "Maschine unterstützt keine 'Nicht kuliert Masche', 'Nicht kuliert' wird daher bei Maschen entfernt.";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Given null, the pin list is cleared, and otherwise each tuple is appended.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
