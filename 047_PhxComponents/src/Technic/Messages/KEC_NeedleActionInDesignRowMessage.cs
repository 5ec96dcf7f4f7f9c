/*
 * Builds the KEC_NeedleActionInDesignRow evidence message, which reports a needle action found in
 * a design row. Each constructor calls EvidenceMessage with the KEC kind, this check kind and
 * true. It then records the English development text, a weak context reference, and the selection
 * queries and pin positions that lead back to the finding.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_NeedleActionInDesignRowMessage : EvidenceMessage
{
    public KEC_NeedleActionInDesignRowMessage(
        object context,
        string selectionQuery, 
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NeedleActionInDesignRow, true)
    {
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y,null));
        }
        DevelopmentMessage = "Needle action in design row found!";
        // The context can be any object. It is wrapped without a null check, so a null context
        // gives a WeakReference whose TryGetTarget returns false.
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_NeedleActionInDesignRowMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NeedleActionInDesignRow, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y,null));
        DevelopmentMessage = "Needle action in design row found!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
        
    public KEC_NeedleActionInDesignRowMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NeedleActionInDesignRow, true)
    {
        DevelopmentMessage = "Needle action in design row found!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // When pins are given, each tuple is added once per element, so a repeated position
        // appears twice. When the argument is null, the pin list is emptied instead.
        if(pinPositions != null)
            pinPositions.ForEach(a=>BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
