/*
 * Creates a KEC check message stating that a knitting row has no carriage direction, with
 * back-references to the state selections and pin positions involved. All three constructors use
 * the same check kind, the same fixed text and a weak reference to the context. They differ only
 * in input shape: one query with an optional pin, several queries with a single pin, or several
 * queries with a sequence of pin tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_NoCarriageDirInKnitRowMessage : EvidenceMessage
{
    #region constructors

    /// <summary>
    /// With a null pin position, the message refers back only through the single selection query
    /// and gains no pin.
    /// </summary>
    public KEC_NoCarriageDirInKnitRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoCarriageDirInKnitRow, true)
    {
        if (pinPosition is not null)
        {
            // The pin is recorded with coordinates only and a null control kind, e.g. (1, 15)
            // becomes (1, 15, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "Each knitting row needs a carriage direction to be set!";
        // The weak reference leaves the context's lifetime to its other owners rather than to this
        // message.
        this.Context = new System.WeakReference<object>(context);

        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_NoCarriageDirInKnitRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoCarriageDirInKnitRow, true)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Each knitting row needs a carriage direction to be set!";
        this.Context = new System.WeakReference<object>(context);

        // Each query from the sequence is added in turn, in enumeration order.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public KEC_NoCarriageDirInKnitRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoCarriageDirInKnitRow, true)
    {
        this.DevelopmentMessage = "Each knitting row needs a carriage direction to be set!";
        this.Context = new System.WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null sequence clears the pin list, removing anything already there. Otherwise each
        // tuple is appended unchanged, keeping a null X or a null control kind if present.
        if (pinPositions is not null)
        {
            pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
        }
        else
            BackReferencePins.PinPositions.Clear();
    }

    #endregion
}
