/*
 * Builds the KEC check message reporting that at least one repeat range is missing, with selection
 * queries and pin positions that refer back to the pattern state. All constructors use the same
 * kind and development text and keep the context only in a weak reference, so the message does not
 * hold that object alive. They differ in whether they take one query or a list and one pin or a
 * sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_RangeMarkMissingMessage : EvidenceMessage
{
    public KEC_RangeMarkMissingMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarkMissing, true)
    {
        // An absent pin adds nothing, leaving the pin list as the base constructor left it.
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        DevelopmentMessage = "Mindestens ein Wiederholbereich fehlt!";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_RangeMarkMissingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarkMissing, true)
    {
        // Required pin: this form always records exactly one position, with no control data kind.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        DevelopmentMessage = "Mindestens ein Wiederholbereich fehlt!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public KEC_RangeMarkMissingMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
          : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_RangeMarkMissing, true)
    {

        DevelopmentMessage = "Mindestens ein Wiederholbereich fehlt!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // With null pinPositions the list is emptied, so this message points at no pin; otherwise
        // each tuple is appended as given.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
