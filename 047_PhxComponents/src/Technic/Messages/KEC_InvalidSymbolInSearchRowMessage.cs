/*
 * Describes a KEC check failure for an invalid symbol in a search row and stores what it points
 * back to: state selection queries and pin positions. Every constructor passes the same check kind
 * to the base, sets the fixed text and holds the context weakly. The overloads take one query with
 * an optional pin, a query list with one pin, or a query list with a sequence of pin tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_InvalidSymbolInSearchRowMessage : EvidenceMessage
{
    #region constructors

    /// <summary>
    /// A null pin leaves the pin list as it was and records only the one selection query.
    /// </summary>
    public KEC_InvalidSymbolInSearchRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInSearchRow, true)
    {
        if (pinPosition is not null)
        {
            // Stored as (X, Y, null): a Position has no control kind, so (8, 1) becomes (8, 1,
            // null).
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "Unzulässiges Symbol in Suchreihe";
        // The weak reference means this message never prevents the context object from being
        // collected.
        this.Context = new System.WeakReference<object>(context);

        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_InvalidSymbolInSearchRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInSearchRow, true)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Unzulässiges Symbol in Suchreihe";
        this.Context = new System.WeakReference<object>(context);

        // The queries are appended in the order the sequence yields them.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public KEC_InvalidSymbolInSearchRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInSearchRow, true)
    {
        this.DevelopmentMessage = "Unzulässiges Symbol in Suchreihe";
        this.Context = new System.WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null sequence clears the pin list, discarding prior entries. A non-null one is copied
        // tuple by tuple, so a null X or control kind passes through unchanged.
        if (pinPositions is not null)
        {
            pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
        }
        else
            BackReferencePins.PinPositions.Clear();
    }

    #endregion
}
