/*
 * Builds the KEC evidence message raised when the attribute-row, repeat-row or search-row control
 * symbol appears more than once in a tile or outside the search area. Callers pick the constructor
 * by what they can point at: one selection query or several, and a single pin or a sequence of
 * pins with optional X and control-data kind. In every case the base EvidenceMessage receives KEC,
 * KEC_TooManyOperatingSymbolsFound and true. The constructor then stores the German development
 * text, a Context built from the supplied object, and the back-references.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_TooManyOperatingSymbolsFoundMessage : EvidenceMessage
{
    public KEC_TooManyOperatingSymbolsFoundMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_TooManyOperatingSymbolsFound, true)
    {
        // Example: a position with X 3 and Y 7 becomes the pin tuple (3, 7, null), while null adds
        // nothing.
        if (pinPosition != null)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
        
        DevelopmentMessage = "Die Steuersymbole Attributreihe, Wiederholreihe und Suchreihe dürfen je Kachel nur einmal auftreten und nur im Suchbereich vorkommen";
        
        Context = new(context);
        
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_TooManyOperatingSymbolsFoundMessage(object context, IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_TooManyOperatingSymbolsFound, true)
    {
        // Always adds one pin, even when the query sequence is empty and so adds no queries.
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        
        DevelopmentMessage = "Die Steuersymbole Attributreihe, Wiederholreihe und Suchreihe dürfen je Kachel nur einmal auftreten und nur im Suchbereich vorkommen";
        
        Context = new(context);
        
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public KEC_TooManyOperatingSymbolsFoundMessage(object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_TooManyOperatingSymbolsFound, true)
    {
        DevelopmentMessage = "Die Steuersymbole Attributreihe, Wiederholreihe und Suchreihe dürfen je Kachel nur einmal auftreten und nur im Suchbereich vorkommen";
                
        Context = new(context);
        
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // Null clears the pins entirely. A tuple with a null X is stored unchanged, not skipped.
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
