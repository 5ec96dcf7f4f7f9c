/*
 * Builds a PRE evidence message of kind PRE_MultiPieceFabricOutsideFdfWay, carrying a fixed
 * development text, a weakly held context, selection queries and pin back-references. The three
 * constructors differ only in how queries and pins are supplied: one query with an optional pin, a
 * query list with one pin, or a query list with a ready-made pin sequence.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class PRE_MultiPieceFabricOutsideFdfWayMessage : EvidenceMessage
{
    public PRE_MultiPieceFabricOutsideFdfWayMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition) :
      base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricOutsideFdfWay, false)
    {
        // A single pin is stored as its X and Y with no control data kind, and a null position
        // adds no pin.
        if (pinPosition != null)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

        DevelopmentMessage = "Das Stricksystem kann den Fadenführer nicht bedienen!";
        // A WeakReference keeps the message from holding the context alive.
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_MultiPieceFabricOutsideFdfWayMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition) :
      base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricOutsideFdfWay, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Das Stricksystem kann den Fadenführer nicht bedienen!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PRE_MultiPieceFabricOutsideFdfWayMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions) :
      base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MultiPieceFabricOutsideFdfWay, false)
    {
        DevelopmentMessage = "Das Stricksystem kann den Fadenführer nicht bedienen!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null sequence clears the pin list instead of appending to it.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
