/*
 * Builds the KAF_NoTileFound evidence message, meaning no tile could be found in the module. Every
 * constructor sets the same development text and context. It then adds selection queries and pin
 * positions to the back-reference collections inherited from EvidenceMessage.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KAF_NoTileFoundMessage : EvidenceMessage
{
    public KAF_NoTileFoundMessage(
        object context,
        string selectionQuery, 
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KAF, KAFromSelectionMessageKind.KAF_NoTileFound, true)
    {
        // Only a pin with HasValue is unpacked. Reading Value on a null Position would throw
        // InvalidOperationException.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y,null));
        }
        DevelopmentMessage = "Es konnte keine Kachel im Modul gefunden werden.";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KAF_NoTileFoundMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KAF, KAFromSelectionMessageKind.KAF_NoTileFound, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y,null));
        DevelopmentMessage = "Es konnte keine Kachel im Modul gefunden werden.";
        Context = new WeakReference<object>(context);
        // Each string of the sequence goes to SelectionQueries.Add through a method-group call. An
        // empty sequence adds nothing, which leaves the message without any selection
        // back-reference.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
        
    public KAF_NoTileFoundMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KAF, KAFromSelectionMessageKind.KAF_NoTileFound, true)
    {
        DevelopmentMessage = "Es konnte keine Kachel im Modul gefunden werden.";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        if(pinPositions != null)
            pinPositions.ForEach(a=>BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
