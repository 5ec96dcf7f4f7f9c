/*
 * Creates a KEC check message for an invalid symbol in an attribute row and records which state
 * selections and pins it relates to. Each constructor fixes the same check kind and text and keeps
 * the caller's context only weakly. Callers choose between one query with an optional pin, several
 * queries with one pin, or several queries with pin tuples that may carry a control kind.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_InvalidSymbolInAttributeRowMessage : EvidenceMessage
{
    #region constructors

    /// <summary>
    /// The pin is optional here; when it is null the pin list keeps whatever it already had.
    /// </summary>
    public KEC_InvalidSymbolInAttributeRowMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInAttributeRow, true)
    {
        if (pinPosition is not null)
        {
            // Only X and Y are taken from the position, and the control slot stays null, e.g. (12,
            // 4) becomes (12, 4, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "Unzulässiges Symbol in Attributsreihe";
        // The weak reference keeps this message from holding the context object alive.
        this.Context = new System.WeakReference<object>(context);

        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// This form requires a pin, so the message always gains exactly one pin entry with no control
    /// kind.
    /// </summary>
    public KEC_InvalidSymbolInAttributeRowMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInAttributeRow, true)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Unzulässiges Symbol in Attributsreihe";
        this.Context = new System.WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public KEC_InvalidSymbolInAttributeRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Control)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolInAttributeRow, true)
    {
        this.DevelopmentMessage = "Unzulässiges Symbol in Attributsreihe";
        this.Context = new System.WeakReference<object>(context);

        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // With no sequence the pin list is cleared, so the message ends with no pins even if
        // entries were present. Otherwise the tuples are copied in order, with their nullable X
        // and control kind unchanged.
        if (pinPositions is not null)
        {
            pinPositions.ForEach((a) => BackReferencePins.PinPositions.Add(a));
        }
        else
            BackReferencePins.PinPositions.Clear();
    }

    #endregion
}
