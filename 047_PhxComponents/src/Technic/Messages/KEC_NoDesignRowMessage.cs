/*
 * Builds the KEC_NoDesignRow evidence message for a pattern in which no design row was found. The
 * constructors differ only in the shape of their back-reference input. They share the kind pair,
 * the development text and the context handling.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_NoDesignRowMessage : EvidenceMessage
{
    public KEC_NoDesignRowMessage(
        object context,
        string selectionQuery, 
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoDesignRow, true)
    {
        // Passing null for the pin adds no tuple, so the message refers back only through its one
        // selection query.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y,null));
        }
        DevelopmentMessage = "No design row found!";
        Context = new WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_NoDesignRowMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoDesignRow, true)
    {
        // A Position with X 0 and Y 4 becomes the tuple (0, 4, null). X is stored as a uint?,
        // which in this overload always has a value.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y,null));
        DevelopmentMessage = "No design row found!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }
        
    public KEC_NoDesignRowMessage(
        object context,
        IEnumerable<string> selectionQueryList, 
        IEnumerable<(uint? pinPositionX, uint pinPositionY, ControlDataKind? controlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_NoDesignRow, true)
    {
        DevelopmentMessage = "No design row found!";
        Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        if(pinPositions != null)
            pinPositions.ForEach(a=>BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
