/*
 * Builds the PRE_NotSunkenOnlyForTuckAndStitch evidence message, whose text says the not-sunken
 * flag is allowed only on tuck or stitch and is removed from other needle actions. The
 * constructors share one pattern: pass the kind and flag to the base, set the text and a weak
 * context, then add selection queries and pin back-references. The input is a single query with an
 * optional pin, a query list with one pin, or a query list with pin tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class PRE_NotSunkenOnlyForTuckAndStitchMessage : EvidenceMessage
{
    public PRE_NotSunkenOnlyForTuckAndStitchMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition) :
        base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenOnlyForTuckAndStitch, false)
    {
        // A pin built from a position carries X, Y and a null control data kind.
        if (pinPosition != null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

        DevelopmentMessage = "'Nicht kuliert' ist nur bei Fang oder Masche erlaubt. 'Nicht kuliert' wird bei den anderen Nadelaktionen entfernt.";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_NotSunkenOnlyForTuckAndStitchMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition) :
        base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenOnlyForTuckAndStitch, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "'Nicht kuliert' ist nur bei Fang oder Masche erlaubt. 'Nicht kuliert' wird bei den anderen Nadelaktionen entfernt.";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PRE_NotSunkenOnlyForTuckAndStitchMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions) :
        base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenOnlyForTuckAndStitch, false)
    {
        DevelopmentMessage = "'Nicht kuliert' ist nur bei Fang oder Masche erlaubt. 'Nicht kuliert' wird bei den anderen Nadelaktionen entfernt.";
        Context = new WeakReference<object>(context);
        // Queries are added in enumeration order before the pins are handled.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null pin sequence clears the list, and otherwise each tuple is added unchanged.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
