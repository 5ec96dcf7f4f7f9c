/*
 * Builds the KEC_VisualRowMismatch evidence message, raised when control rows and executing rows
 * fall in the same visual row. The three constructors first pass the KEC kind, this check kind and
 * true to EvidenceMessage. They then fill the inherited back-reference collections from one of
 * three inputs: one query and an optional pin, many queries and one pin, or many queries and a
 * sequence of pin tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_VisualRowMismatchMessage : EvidenceMessage
{
    public KEC_VisualRowMismatchMessage(
        object context,
        string selectionQuery, 
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_VisualRowMismatch, true)
    {
        // A pin with X 12 and Y 2 is stored as (12, 2, null). A null pin skips the add entirely.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y,null));
        }
        DevelopmentMessage = "Control rows and executing rows are in the same visual row!";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_VisualRowMismatchMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_VisualRowMismatch, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y,null));
        DevelopmentMessage = "Control rows and executing rows are in the same visual row!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
        
    public KEC_VisualRowMismatchMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_VisualRowMismatch, true)
    {
        DevelopmentMessage = "Control rows and executing rows are in the same visual row!";
        Context = new WeakReference<object>(context);
        // Queries are added to whatever SelectionQueries already holds. This constructor never
        // clears that list, only the pin list.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        if(pinPositions != null)
            pinPositions.ForEach(a=>BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
