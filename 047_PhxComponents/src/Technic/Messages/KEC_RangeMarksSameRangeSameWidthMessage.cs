/*
 * Builds the KEC evidence message reported when an area is not the same width as in the row below
 * it. The message carries pin back-references, state selection queries and a weakly referenced
 * context. The three constructors accept one query with an optional pin, a query list with one
 * pin, or a query list with a sequence of pin tuples, and all of them set the same development
 * text.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_RangeMarksSameRangeSameWidthMessage : EvidenceMessage
{
    #region Constructors

    public KEC_RangeMarksSameRangeSameWidthMessage(object context, string selectionQuery,
        Position<uint>? pinPosition) : base(
        EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarksSameRangeSameWidth, true)
    {
        if (pinPosition.HasValue == true)
        {
            // A present position is turned into (X, Y, null), for example (10, 3, null). An absent
            // one is ignored.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.Value.X, pinPosition.Value.Y, default));
        }

        DevelopmentMessage = "Ein Bereich muss immer dieselbe Breite haben wie in der Reihe darunter";
        // Holding the context weakly means it can be reclaimed while this message is still queued
        // or displayed.
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_RangeMarksSameRangeSameWidthMessage(object context, IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition) : base(
        EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarksSameRangeSameWidth, true)
    {
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default));
        DevelopmentMessage = "Ein Bereich muss immer dieselbe Breite haben wie in der Reihe darunter";
        Context = new WeakReference<object>(context);
        // The queries are added one by one, in list order.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// In this class, this constructor declares a non-nullable context and a nullable pin sequence.
    /// </summary>
    public KEC_RangeMarksSameRangeSameWidthMessage(object context, IEnumerable<string> selectionQueryList,
        IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>>? pinPositions)
        : base(EvidenceMessageKind.KEC,
            KECheckMessageKind.KEC_RangeMarksSameRangeSameWidth, true)
    {
        DevelopmentMessage = "Ein Bereich muss immer dieselbe Breite haben wie in der Reihe darunter";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions != null)
        {
            // Tuples are copied across in order, and an empty sequence leaves no pins.
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // If the sequence is null, the pin list is cleared and left empty, while the context
            // and queries stay as set above.
            BackReferencePins.PinPositions.Clear();
        }
    }

    #endregion
}
