/*
 * Builds the KEC check message for an invalid symbol in a row, recording the selection queries and
 * pin positions that lead back to the faulty spot. The three constructors share the base kind, the
 * German development text and a weakly held context, and differ in whether they take one query or
 * many and one pin or a sequence. Holding the context weakly means the message does not keep that
 * object alive.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_InvalidSymbolInRowMessage:EvidenceMessage
{
    public KEC_InvalidSymbolInRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInRow, true)
    {
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        DevelopmentMessage = "Unzulässiges Symbol in Reihe";
        Context = new WeakReference<object>(context);
        // One query here, against a list in the other two constructors.
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_InvalidSymbolInRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInRow, true)
    {
        // Position X is a plain uint and widens to the tuple's nullable X, with the control data
        // kind left null.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Unzulässiges Symbol in Reihe";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public KEC_InvalidSymbolInRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
          : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInRow, true)
    {

        DevelopmentMessage = "Unzulässiges Symbol in Reihe";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // A null sequence clears every pin, while a non-null one appends its tuples unchanged,
        // including any control data kind.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
