/*
 * Creates a CLP evidence message saying that one or more yarn carriers are driven to a position
 * instead of into the clamp. Each constructor sets the same text and keeps the caller's context
 * only through a weak reference. It also records back-references: state selection queries plus pin
 * positions, taken from a single optional or required position or from a sequence.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class CLP_ToBorderPosInsteadClampingMessage : EvidenceMessage
{
    public CLP_ToBorderPosInsteadClampingMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_ToBorderPosInsteadClamping, false)
    {
        // A missing position adds no pin, so the message may carry only the selection query.
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add(item: (pinPosition.Value.X, pinPosition.Value.Y, ControlDataKind: null));
        DevelopmentMessage = $"Ein oder mehrere Fadenführer werden nicht in die Klemme sondern an die Position '!' gefahren.";
        // The weak reference lets the context be garbage collected while the message lives, so
        // reading it back later may find no target.
        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CLP_ToBorderPosInsteadClampingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_ToBorderPosInsteadClamping, false)
    {
        // This overload always records exactly one pin, with its control data kind left null.
        BackReferencePins.PinPositions.Add(item: (pinPosition.X, pinPosition.Y, ControlDataKind: null));
        DevelopmentMessage = $"Ein oder mehrere Fadenführer werden nicht in die Klemme sondern an die Position '!' gefahren.";
        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CLP_ToBorderPosInsteadClampingMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.CLP, ProcessUnitClampMessageKind.CLP_ToBorderPosInsteadClamping, false)
    {
        DevelopmentMessage = $"Ein oder mehrere Fadenführer werden nicht in die Klemme sondern an die Position '!' gefahren.";
        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // A null sequence empties the pin list rather than leaving what it already held, while
            // a non-null one is appended in enumeration order.
            BackReferencePins.PinPositions.Clear();
        }
    }
}
