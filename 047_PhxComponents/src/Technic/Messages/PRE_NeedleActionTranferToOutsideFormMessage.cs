/*
 * Produces the PRE_NeedleActionTranferToOutsideForm evidence message, whose fixed development text
 * says a transfer needle action is turned into a knock-off. Each constructor hands the same kind
 * and flag to EvidenceMessage, then records the context weakly, along with the selection queries
 * and the pins. The overloads differ only in whether they take one query or a list, and one
 * optional pin, one required pin or a sequence of pin tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class PRE_NeedleActionTranferToOutsideFormMessage : EvidenceMessage
{
    public PRE_NeedleActionTranferToOutsideFormMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition) :
      base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionTranferToOutsideForm, false)
    {
        // The position is a nullable struct here, so its coordinates are read through Value after
        // the null check.
        if (pinPosition != null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

        DevelopmentMessage = "Nadelaktion 'Umhängen' wird in 'Abwerfen' umgewandelt!";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_NeedleActionTranferToOutsideFormMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition) :
               base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionTranferToOutsideForm, false)
    {
        // This overload takes a non-nullable position, so a pin is always added.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Nadelaktion 'Umhängen' wird in 'Abwerfen' umgewandelt!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PRE_NeedleActionTranferToOutsideFormMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions) :
              base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleActionTranferToOutsideForm, false)
    {
        DevelopmentMessage = "Nadelaktion 'Umhängen' wird in 'Abwerfen' umgewandelt!";
        Context = new WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Null means no pins, and the list is cleared.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
