/*
 * Builds the KEC evidence message for a vertical break between repeat ranges, which the
 * development text says must not exist. It records the pins and state selections that point back
 * to the problem, along with a context that is held weakly so the message does not keep it alive.
 * The three constructors take one query with an optional pin, many queries with one pin, or many
 * queries with a sequence of ready pin tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_RangeMarksNoGapAllowedMessage : EvidenceMessage
{
    #region Constructors

    public KEC_RangeMarksNoGapAllowedMessage(object context, string selectionQuery,
        Position<uint>? pinPosition) : base(
        EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarksNoGapAllowed, true)
    {
        if (pinPosition.HasValue == true)
        {
            // Without a position no pin is added. With X=4, Y=6 the tuple (4, 6, null) is added.
            BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.Value.X, pinPosition.Value.Y, default));
        }

        DevelopmentMessage = "Es darf keine vertikale Unterbrechung zwischen den Wiederholbereichen geben";
        // Only a weak reference is stored, so callers reading Context must allow for a collected
        // target.
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_RangeMarksNoGapAllowedMessage(object context, IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition) : base(
        EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarksNoGapAllowed, true)
    {
        // The pin is added unconditionally because this position cannot be absent.
        BackReferencePins.PinPositions.Add(new ValueTuple<uint?, uint, ControlDataKind?>(pinPosition.X, pinPosition.Y, default));
        DevelopmentMessage = "Es darf keine vertikale Unterbrechung zwischen den Wiederholbereichen geben";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// The context parameter is nullable in this signature, unlike in the first two constructors.
    /// </summary>
    public KEC_RangeMarksNoGapAllowedMessage(object? context, IEnumerable<string> selectionQueryList,
        IEnumerable<ValueTuple<uint?, uint, ControlDataKind?>>? pinPositions)
        : base(EvidenceMessageKind.KEC,
            KECheckMessageKind.KEC_RangeMarksNoGapAllowed, true)
    {
        DevelopmentMessage = "Es darf keine vertikale Unterbrechung zwischen den Wiederholbereichen geben";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions != null)
        {
            // Every tuple from the sequence is added as supplied, in order.
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            // A null sequence clears the pin list, so the message ends up without pins. The
            // queries already added are kept.
            BackReferencePins.PinPositions.Clear();
        }
    }

    #endregion
}
