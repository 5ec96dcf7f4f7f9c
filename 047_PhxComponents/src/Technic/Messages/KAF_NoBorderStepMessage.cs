/*
 * Builds the KAF_NoBorderStep evidence message, raised when no form border step could be
 * recognized. The three constructors share one shape: they hand the kind pair and true to
 * EvidenceMessage, set the fixed German development text and wrap the context weakly. They then
 * record which selections and pins the message points back to.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KAF_NoBorderStepMessage : EvidenceMessage
{
    public KAF_NoBorderStepMessage(
        object context,
        string selectionQuery, 
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KAF, KAFromSelectionMessageKind.KAF_NoBorderStep, true)
    {
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y,null));
        }
        DevelopmentMessage = "Es konnte keine Formrandstufe erkannt werden.";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KAF_NoBorderStepMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KAF, KAFromSelectionMessageKind.KAF_NoBorderStep, true)
    {
        // This overload takes a non-nullable Position, so it always records a pin. Its uint X
        // widens into the tuple's uint? slot, and the control data kind is null.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y,null));
        DevelopmentMessage = "Es konnte keine Formrandstufe erkannt werden.";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
        
    public KAF_NoBorderStepMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KAF, KAFromSelectionMessageKind.KAF_NoBorderStep, true)
    {
        DevelopmentMessage = "Es konnte keine Formrandstufe erkannt werden.";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // Tuples are added as given, including a null X or a set control data kind. A null
        // collection clears PinPositions instead of leaving it as it was.
        if(pinPositions != null)
            pinPositions.ForEach(a=>BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
