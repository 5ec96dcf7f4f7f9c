/*
 * Builds the KAF_NotEnoughRows evidence message, which states that the module lacks enough rows
 * before the next form step. The three overloads cover a single query with an optional pin,
 * several queries with one required pin, and several queries with any number of pin tuples. All of
 * them pass the same kind pair and true to EvidenceMessage.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KAF_NotEnoughRowsMessage : EvidenceMessage
{
    public KAF_NotEnoughRowsMessage(
        object context,
        string selectionQuery, 
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KAF, KAFromSelectionMessageKind.KAF_NotEnoughRows, true)
    {
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y,null));
        }
        DevelopmentMessage = "Für das Modul sind bis zur nächsten Formstufung nicht genug Reihen vorhanden.";
        Context = new WeakReference<object>(context);
        // The single query is added as it is; it is not checked or filtered here.
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KAF_NotEnoughRowsMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KAF, KAFromSelectionMessageKind.KAF_NotEnoughRows, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y,null));
        DevelopmentMessage = "Für das Modul sind bis zur nächsten Formstufung nicht genug Reihen vorhanden.";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
        
    /// <summary>
    /// Use this overload when pins carry a control data kind or have no X. It is the only
    /// constructor that can set those parts of the tuple.
    /// </summary>
    public KAF_NotEnoughRowsMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KAF, KAFromSelectionMessageKind.KAF_NotEnoughRows, true)
    {
        DevelopmentMessage = "Für das Modul sind bis zur nächsten Formstufung nicht genug Reihen vorhanden.";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        if(pinPositions != null)
            pinPositions.ForEach(a=>BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
