/*
 * Produces a KEC check message for an invalid symbol in a repeat row, holding the selection
 * queries and pin positions it refers back to. The constructors all fix the same check kind and
 * message text and keep the context through a weak reference. They vary only in the shape of the
 * back-references: a single query with an optional pin, many queries with one pin, or many queries
 * with pin tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_InvalidSymbolInRepeatRowMessage : EvidenceMessage
{
    #region constructors

    /// <summary>
    /// When the pin position is null, no pin is recorded and the single query is the only
    /// back-reference.
    /// </summary>
    public KEC_InvalidSymbolInRepeatRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInRepeatRow, true)
    {
        if (pinPosition is not null)
        {
            // The coordinates are wrapped into a tuple whose control kind is null, e.g. (5, 2) is
            // stored as (5, 2, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "Unzulässiges Symbol in Wiederholreihe";
        // A weak reference allows the context to be garbage-collected independently of this
        // message.
        this.Context = new System.WeakReference<object>(context);

        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_InvalidSymbolInRepeatRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInRepeatRow, true)
    {
        // A pin is required in this form, giving exactly one coordinate-only entry.
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Unzulässiges Symbol in Wiederholreihe";
        this.Context = new System.WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public KEC_InvalidSymbolInRepeatRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInRepeatRow, true)
    {
        this.DevelopmentMessage = "Unzulässiges Symbol in Wiederholreihe";
        this.Context = new System.WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null argument clears the pin list, dropping anything already in it. Otherwise each
        // tuple is appended unchanged, with a nullable X and an optional control kind.
        if (pinPositions is not null)
        {
            pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
        }
        else
            BackReferencePins.PinPositions.Clear();
    }

    #endregion
}
