/*
 * Builds the PRE_NotSunkenTuckAndTuckInSameRowNotAllowed evidence message, whose text says a tuck
 * and a not-sunken tuck may not share a row, so the tuck is converted into a not-sunken tuck. The
 * three constructors differ in input shape only. They take one query with an optional pin, a query
 * list with one required pin, or a query list with a sequence of (uint?, uint, ControlDataKind?)
 * pin tuples, the element type the pin list is given.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class PRE_NotSunkenTuckAndTuckInSameRowNotAllowedMessage : EvidenceMessage
{
    public PRE_NotSunkenTuckAndTuckInSameRowNotAllowedMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition) :
      base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenTuckAndTuckInSameRowNotAllowed, false)
    {
        // A missing position leaves the pin list untouched.
        if (pinPosition != null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

        DevelopmentMessage = "Fang und 'nicht kulierter Fang' in einer Reihe nicht erlaubt. Fang wird daher in 'nicht kulierter Fang' gewandelt.";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_NotSunkenTuckAndTuckInSameRowNotAllowedMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition) :
        base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenTuckAndTuckInSameRowNotAllowed, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Fang und 'nicht kulierter Fang' in einer Reihe nicht erlaubt. Fang wird daher in 'nicht kulierter Fang' gewandelt.";
        Context = new WeakReference<object>(context);
        // Each query in the list is added through the collection's Add in enumeration order.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PRE_NotSunkenTuckAndTuckInSameRowNotAllowedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions) :
      base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NotSunkenTuckAndTuckInSameRowNotAllowed, false)
    {
        DevelopmentMessage = "Fang und 'nicht kulierter Fang' in einer Reihe nicht erlaubt. Fang wird daher in 'nicht kulierter Fang' gewandelt.";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null sequence clears any existing pins instead of adding new ones.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
