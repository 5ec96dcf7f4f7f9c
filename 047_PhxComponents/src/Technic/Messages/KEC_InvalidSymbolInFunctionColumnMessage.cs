/*
 * Represents a KEC check result for an invalid symbol in a function column, carrying
 * back-references to state selections and to pin positions. All three constructors share the same
 * check kind, fixed text and weakly held context. They accept the references as one query plus an
 * optional pin, a query list plus one pin, or a query list plus a sequence of (X, Y, control)
 * tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_InvalidSymbolInFunctionColumnMessage : EvidenceMessage
{
    #region constructors

    /// <summary>
    /// Single-query constructor; skipping the pin when it is null lets a caller report a finding
    /// that has no pin location.
    /// </summary>
    public KEC_InvalidSymbolInFunctionColumnMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInFunctionColumn, true)
    {
        if (pinPosition is not null)
        {
            // The pin's control kind is left null because a Position carries only coordinates,
            // e.g. (0, 9) gives (0, 9, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "Unzulässiges Symbol in Funktionsspalte";
        // Stored through a weak reference, so the message does not extend the context object's
        // lifetime.
        this.Context = new System.WeakReference<object>(context);

        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_InvalidSymbolInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInFunctionColumn, true)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Unzulässiges Symbol in Funktionsspalte";
        this.Context = new System.WeakReference<object>(context);

        // Queries are added one by one in enumeration order.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public KEC_InvalidSymbolInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInFunctionColumn, true)
    {
        this.DevelopmentMessage = "Unzulässiges Symbol in Funktionsspalte";
        this.Context = new System.WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Passing null clears the pin list outright, so existing entries are discarded. A non-null
        // sequence is copied tuple by tuple, keeping any null X or control kind.
        if (pinPositions is not null)
        {
            pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
        }
        else
            BackReferencePins.PinPositions.Clear();
    }

    #endregion
}
