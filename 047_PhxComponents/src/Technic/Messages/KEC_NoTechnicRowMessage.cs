/*
 * Builds the KEC_NoTechnicRow evidence message, which reports that no technic row was found in the
 * pattern. Its development text is German, while the other KEC messages here use English. All
 * three constructors pass the same kind pair and true to EvidenceMessage. They store the text, a
 * weak context reference, and the back-reference queries and pins.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_NoTechnicRowMessage : EvidenceMessage
{
    public KEC_NoTechnicRowMessage(
        object context,
        string selectionQuery, 
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoTechnicRow, true)
    {
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y,null));
        }
        DevelopmentMessage = "Keine Technikreihe im Muster gefunden!";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_NoTechnicRowMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoTechnicRow, true)
    {
        // Position<uint> is not nullable in this overload, so even an origin of (0, 0) is recorded
        // as a pin.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y,null));
        DevelopmentMessage = "Keine Technikreihe im Muster gefunden!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
        
    public KEC_NoTechnicRowMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoTechnicRow, true)
    {
        DevelopmentMessage = "Keine Technikreihe im Muster gefunden!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // A null pin input empties PinPositions, so afterwards the message holds no pin even if an
        // earlier step had placed one there.
        if(pinPositions != null)
            pinPositions.ForEach(a=>BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
