/*
 * Creates the PRE_MultiPieceFabricOutsideNeedleAction evidence message, recording a fixed
 * development text and the state selections and pins it refers back to. Each constructor passes
 * the same kind and flag to the base, then fills the back-reference lists from one of three
 * inputs: a single query with an optional pin, a query list with one pin, or a query list with a
 * pin sequence.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class PRE_MultiPieceFabricOutsideNeedleActionMessage : EvidenceMessage
{
    public PRE_MultiPieceFabricOutsideNeedleActionMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition) :
      base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricOutsideNeedleAction, false)
    {
        // Only a non-null position becomes a pin, stored as (X, Y, null).
        if (pinPosition != null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

        DevelopmentMessage = "Das Stricksystem kann die Nadelposition(en) nicht bedienen!";
        // The context is held through a WeakReference, so it can be collected while the message
        // still exists.
        this.Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_MultiPieceFabricOutsideNeedleActionMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition) :
      base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricOutsideNeedleAction, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Das Stricksystem kann die Nadelposition(en) nicht bedienen!";
        this.Context = new WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PRE_MultiPieceFabricOutsideNeedleActionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions) :
     base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricOutsideNeedleAction, false)
    {
        DevelopmentMessage = "Das Stricksystem kann die Nadelposition(en) nicht bedienen!";
        this.Context = new WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Pins are appended one by one in sequence order, and null clears the list.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
