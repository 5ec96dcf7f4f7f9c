/*
 * Builds a KEC check message reporting an invalid needle action in a row, together with the state
 * selection queries and pin positions it points back to. The three constructors set the same kind,
 * text and weakly held context. They differ only in how the back-references arrive: one query with
 * an optional pin, several queries with one pin, or several queries with a sequence of pin tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_InvalidNeedleActionInRowMessage : EvidenceMessage
{
    #region constructors

    /// <summary>
    /// A null pin position adds nothing to the pin list, so the message then refers back only
    /// through its single selection query.
    /// </summary>
    public KEC_InvalidNeedleActionInRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleActionInRow, true)
    {
        if (pinPosition is not null)
        {
            // The position becomes an (X, Y, control) tuple with no control kind, e.g. pin (3, 7)
            // is stored as (3, 7, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "Unzulässige Nadelaktion in Reihe";
        // A weak reference lets the context object be collected while this message still exists.
        this.Context = new System.WeakReference<object>(context);

        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_InvalidNeedleActionInRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleActionInRow, true)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Unzulässige Nadelaktion in Reihe";
        this.Context = new System.WeakReference<object>(context);

        // Every query in the sequence is appended in the order it is enumerated.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public KEC_InvalidNeedleActionInRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidNeedleActionInRow, true)
    {
        this.DevelopmentMessage = "Unzulässige Nadelaktion in Reihe";
        this.Context = new System.WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null sequence empties the pin list, removing any entries it held; otherwise each tuple
        // is appended as given, including a null X or null control kind.
        if (pinPositions is not null)
        {
            pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
        }
        else
            BackReferencePins.PinPositions.Clear();
    }

    #endregion
}
