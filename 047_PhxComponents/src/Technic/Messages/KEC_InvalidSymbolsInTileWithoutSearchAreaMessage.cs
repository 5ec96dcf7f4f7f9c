/*
 * Builds the KEC evidence message reported when a tile that has no search area contains an invalid
 * symbol. Each of the three constructors passes the same message kind to EvidenceMessage, sets a
 * fixed German development text and wraps the caller's context object. It then records where the
 * finding points, putting selection queries into BackReferenceStateSelections and pin coordinates
 * into BackReferencePins.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_InvalidSymbolsInTileWithoutSearchAreaMessage : EvidenceMessage
{
    public KEC_InvalidSymbolsInTileWithoutSearchAreaMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolsInTileWithoutSearchArea, true)
    {
        // A null position adds no pin. A given one is stored with a null control-data kind, since
        // a Position carries only X and Y.
        if (pinPosition != null)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
        
        DevelopmentMessage = "Ungültiges Symbol in Kachel ohne Suchbereich gefunden";
        
        Context = new(context);
        
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_InvalidSymbolsInTileWithoutSearchAreaMessage(object context, IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolsInTileWithoutSearchArea, true)
    {
        // Position<uint> is not nullable here, so this overload always records exactly one pin.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        
        DevelopmentMessage = "Ungültiges Symbol in Kachel ohne Suchbereich gefunden";
        
        Context = new(context);
        
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public KEC_InvalidSymbolsInTileWithoutSearchAreaMessage(object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_InvalidSymbolsInTileWithoutSearchArea, true)
    {
        DevelopmentMessage = "Ungültiges Symbol in Kachel ohne Suchbereich gefunden";
                
        Context = new(context);
        
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // A null sequence empties the pin list instead of leaving it untouched, so the message
        // carries no pins. Otherwise each tuple is added as given, with X possibly null.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            BackReferencePins.PinPositions.Clear();
        }
    }
}
