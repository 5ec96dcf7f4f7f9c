/*
 * Creates a CLP evidence message stating that delayed clamping cannot be carried out because the
 * yarn carrier knits again beforehand. The three constructors share the same text and
 * weak-referenced context. They differ only in how back-references are given: one query with an
 * optional pin, a query list with one required pin, or a query list with an optional pin sequence.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class CLP_YcKnitsAlreadyMessage : EvidenceMessage
{
    public CLP_YcKnitsAlreadyMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_YcKnitsAlready, false)
    {
        // Only a present position adds a pin, and its control data kind is always left null.
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add(item: (pinPosition.Value.X, pinPosition.Value.Y, ControlDataKind: null));
        DevelopmentMessage = $"Das verzögerte Klemmen kann nicht ausgeführt werden, da der Fadenführer zuvor wieder strickt.";
        // Holding the context weakly means this message does not keep it alive.
        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CLP_YcKnitsAlreadyMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_YcKnitsAlready, false)
    {
        BackReferencePins.PinPositions.Add(item: (pinPosition.X, pinPosition.Y, ControlDataKind: null));
        DevelopmentMessage = $"Das verzögerte Klemmen kann nicht ausgeführt werden, da der Fadenführer zuvor wieder strickt.";
        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CLP_YcKnitsAlreadyMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_YcKnitsAlready, false)
    {
        DevelopmentMessage = $"Das verzögerte Klemmen kann nicht ausgeführt werden, da der Fadenführer zuvor wieder strickt.";
        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // Null clears the pin list; otherwise each tuple is added as given, so a null X passes
        // through unchanged.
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
