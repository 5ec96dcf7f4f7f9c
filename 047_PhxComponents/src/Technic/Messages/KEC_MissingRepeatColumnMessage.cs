/*
 * Builds a KEC check message stating that the repeat-column boundary is missing, along with the
 * selection queries and pin positions that locate the problem. The three constructors share one
 * check kind, fixed text and a weakly held context. They accept a single query with an optional
 * pin, a list of queries with one pin, or a list of queries with (X, Y, control) pin tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_MissingRepeatColumnMessage : EvidenceMessage
{
    #region constructors

    /// <summary>
    /// The pin position may be null, and in that case no pin entry is added at all.
    /// </summary>
    public KEC_MissingRepeatColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MissingRepeatColumn, true)
    {
        if (pinPosition is not null)
        {
            // Only the coordinates are used and the control slot is null, e.g. (20, 6) gives (20,
            // 6, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "Die Begrenzung 'Wiederholungsspalte' fehlt";
        // Kept weakly so the message does not pin the context object in memory.
        this.Context = new System.WeakReference<object>(context);

        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// Because the pin is not nullable here, one coordinate-only pin entry is always added.
    /// </summary>
    public KEC_MissingRepeatColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MissingRepeatColumn, true)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Die Begrenzung 'Wiederholungsspalte' fehlt";
        this.Context = new System.WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public KEC_MissingRepeatColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_MissingRepeatColumn, true)
    {
        this.DevelopmentMessage = "Die Begrenzung 'Wiederholungsspalte' fehlt";
        this.Context = new System.WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // If no pin sequence is given, the pin list is cleared and any entries in it are lost.
        // Otherwise every tuple is appended as supplied, including its control kind.
        if (pinPositions is not null)
        {
            pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
        }
        else
            BackReferencePins.PinPositions.Clear();
    }

    #endregion
}
