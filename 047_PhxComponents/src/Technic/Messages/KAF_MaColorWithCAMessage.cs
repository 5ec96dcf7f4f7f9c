/*
 * Builds the KAF_MaColorWithCa evidence message. The message reports that the color segments in
 * the Module Arrangements have no effect in rows with CA, and that resolving follows the CA color
 * settings. Each of the three constructors passes the same kind pair and true to EvidenceMessage.
 * Each then stores the German development text and a weak reference to the caller's context, and
 * fills the back-reference lists: selection queries, and pin positions as (X, Y, control data
 * kind) tuples. The constructors differ only in how many queries and pins they accept.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KAF_MaColorWithCaMessage : EvidenceMessage
{
    public KAF_MaColorWithCaMessage(
        object context,
        string selectionQuery, 
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KAF, KAFromSelectionMessageKind.KAF_MaColorWithCa, true)
    {
        // A missing pin adds no entry here. A Position with X 3 and Y 7 is stored as (3, 7, null),
        // with the control data kind left unset.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y,null));
        }
        DevelopmentMessage = "Die Farbsegmente in den Module Arrangements haben in Reihen mit CA keine Auswirkung. Das Auflösen richtet sich nach den Farbvorgaben vom CA.";
        // WeakReference stops the message from keeping the context alive, so readers must use
        // TryGetTarget and handle a target that has already been collected.
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KAF_MaColorWithCaMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KAF, KAFromSelectionMessageKind.KAF_MaColorWithCa, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y,null));
        DevelopmentMessage = "Die Farbsegmente in den Module Arrangements haben in Reihen mit CA keine Auswirkung. Das Auflösen richtet sich nach den Farbvorgaben vom CA.";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
        
    public KAF_MaColorWithCaMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KAF, KAFromSelectionMessageKind.KAF_MaColorWithCa, true)
    {
        DevelopmentMessage = "Die Farbsegmente in den Module Arrangements haben in Reihen mit CA keine Auswirkung. Das Auflösen richtet sich nach den Farbvorgaben vom CA.";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        if(pinPositions != null)
            pinPositions.ForEach(a=>BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
