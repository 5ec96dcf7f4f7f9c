/*
 * Builds the KEC check message for an invalid grouping symbol in a row, carrying selection queries
 * and pin positions that point back to the offending pattern state. All three constructors pass
 * the same kind to the base, set the same German development text and hold the context only
 * through a weak reference, so the message does not keep that object alive. They differ only in
 * how many queries and pins they accept.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_InvalidRangeMarkInRowMessage:EvidenceMessage
{
    public KEC_InvalidRangeMarkInRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidRangeMarkInRow, true)
    {
        // With no position nothing is added; a given position becomes one tuple whose control data
        // kind is null.
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        DevelopmentMessage = "Unzulässiges Gruppierungs-Symbol in Reihe";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_InvalidRangeMarkInRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidRangeMarkInRow, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Unzulässiges Gruppierungs-Symbol in Reihe";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public KEC_InvalidRangeMarkInRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
          : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidRangeMarkInRow, true)
    {

        DevelopmentMessage = "Unzulässiges Gruppierungs-Symbol in Reihe";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // A null sequence empties the pin list, so the message then carries no pins; an empty
        // sequence adds nothing.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
