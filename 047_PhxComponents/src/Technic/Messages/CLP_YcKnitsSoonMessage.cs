/*
 * Creates a CLP evidence message stating that delayed clamping is skipped because the yarn carrier
 * knits again shortly. Like its sibling clamp messages, it has fixed text, holds the context by
 * weak reference, and builds back-references from state selection queries and pin positions, added
 * in the order the caller supplies them.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class CLP_YcKnitsSoonMessage : EvidenceMessage
{
    public CLP_YcKnitsSoonMessage(object context, string selectionQuery, Position<uint>? pinPosition)
    : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_YcKnitsSoon, false)
    {
        // With a null position the message references no pin, only the single selection query.
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add(item: (pinPosition.Value.X, pinPosition.Value.Y, ControlDataKind: null));
        DevelopmentMessage = $"Das verzögerte Klemmen wird nicht ausgeführt, da der Fadenführer gleich wieder strickt.";
        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CLP_YcKnitsSoonMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
    : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_YcKnitsSoon, false)
    {
        // The non-nullable position here guarantees one pin whose control data kind is null.
        BackReferencePins.PinPositions.Add(item: (pinPosition.X, pinPosition.Y, ControlDataKind: null));
        DevelopmentMessage = $"Das verzögerte Klemmen wird nicht ausgeführt, da der Fadenführer gleich wieder strickt.";
        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CLP_YcKnitsSoonMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
    : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_YcKnitsSoon, false)
    {
        DevelopmentMessage = $"Das verzögerte Klemmen wird nicht ausgeführt, da der Fadenführer gleich wieder strickt.";
        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // Passing null for the pins empties the list instead of leaving it as it was, while a
            // given sequence is appended tuple by tuple.
            BackReferencePins.PinPositions.Clear();
        }
    }
}
