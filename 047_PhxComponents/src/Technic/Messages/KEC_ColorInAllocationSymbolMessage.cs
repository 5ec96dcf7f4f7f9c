/*
 * Builds the KEC_ColorInAllocationSymbol evidence message for the check that allocation rows may
 * hold only group symbols 1 and 2. Unlike the KAF messages, it passes EvidenceMessageKind.KEC with
 * a KECheckMessageKind value to EvidenceMessage. Its development text is English. Otherwise the
 * constructors fill the context, selection queries and pins in the same way.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_ColorInAllocationSymbolMessage : EvidenceMessage
{
    public KEC_ColorInAllocationSymbolMessage(
        object context,
        string selectionQuery, 
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ColorInAllocationSymbol, true)
    {
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y,null));
        }
        DevelopmentMessage = "In allocation rows are only group symbol 1 and 2 allowed!";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_ColorInAllocationSymbolMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ColorInAllocationSymbol, true)
    {
        // The pin is added before the text and context are set; nothing here depends on that
        // order.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y,null));
        DevelopmentMessage = "In allocation rows are only group symbol 1 and 2 allowed!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
        
    public KEC_ColorInAllocationSymbolMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_ColorInAllocationSymbol, true)
    {
        // The development text is fixed for the class and is not built from the supplied queries
        // or pins, so every instance reports the same sentence.
        DevelopmentMessage = "In allocation rows are only group symbol 1 and 2 allowed!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        if(pinPositions != null)
            pinPositions.ForEach(a=>BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
