/*
 * Builds the KEC check message for a wrong design row found in a pattern row, with the selection
 * queries and pin positions that identify where it occurred. Each of the three constructors sets
 * the same kind and German development text, wraps the context in a weak reference so it can still
 * be collected, and fills the query and pin lists from its own argument shape. Only the third
 * accepts full pin tuples with a nullable X and a control data kind.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_WrongDesignRowInVisualRowMessage:EvidenceMessage
{
    public KEC_WrongDesignRowInVisualRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_WrongDesignRowInVisualRow, true)
    {
        // Single-query form with an optional pin; a given pin becomes an X, Y tuple with a null
        // control data kind.
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        DevelopmentMessage = "Unzulässige Designreihe in Musterreihe gefunden!";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_WrongDesignRowInVisualRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_WrongDesignRowInVisualRow, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Unzulässige Designreihe in Musterreihe gefunden!";
        Context = new WeakReference<object>(context);
        // Each query from the list is appended to the state selection queries.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
    
    public KEC_WrongDesignRowInVisualRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
          : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_WrongDesignRowInVisualRow, true)
    {
            
        DevelopmentMessage = "Unzulässige Designreihe in Musterreihe gefunden!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // A null sequence clears the pin list instead of adding nothing, so the message ends up
        // with no pins; a non-null sequence is appended tuple by tuple.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
