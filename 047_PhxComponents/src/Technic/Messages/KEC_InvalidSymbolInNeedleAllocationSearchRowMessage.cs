/*
 * Builds the KEC check message for an invalid symbol in a needle allocation search row, recording
 * which state selections and pin positions it refers back to. Each constructor sets the same kind,
 * development text and weakly held context, then fills the query and pin lists from its own
 * argument shape. The weak reference lets the context be collected while the message is still
 * around.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_InvalidSymbolInNeedleAllocationSearchRowMessage:EvidenceMessage
{
    /// <summary>
    /// Single-query form: the pin is optional, and when present its X and Y are stored with a null
    /// control data kind.
    /// </summary>
    public KEC_InvalidSymbolInNeedleAllocationSearchRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInNeedleAllocationSearchRow, true)
    {
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        DevelopmentMessage = "Unzulässiges Symbol in Nadelbelegungs-Suchreihe";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Every query in the list is added, and since the pin is required here, this constructor
    /// always adds one pin tuple.
    /// </summary>
    public KEC_InvalidSymbolInNeedleAllocationSearchRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInNeedleAllocationSearchRow, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Unzulässiges Symbol in Nadelbelegungs-Suchreihe";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Pin tuples are copied as given, so callers can pass a null X or a control data kind, which
    /// the other two constructors never set.
    /// </summary>
    public KEC_InvalidSymbolInNeedleAllocationSearchRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
          : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInNeedleAllocationSearchRow, true)
    {

        DevelopmentMessage = "Unzulässiges Symbol in Nadelbelegungs-Suchreihe";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // When pinPositions is null, the list is cleared instead of being left as it was.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
