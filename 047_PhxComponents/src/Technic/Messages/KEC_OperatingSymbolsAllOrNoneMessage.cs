/*
 * Builds the KEC evidence message for the rule that the attribute-row, repeat-row and search-row
 * control symbols must occur either all together or not at all. The constructors differ only in
 * how back-references arrive: one query with an optional single pin, several queries with one
 * required pin, or several queries with an optional sequence of pin tuples. Each passes the same
 * kind pair and true to EvidenceMessage before filling Context, DevelopmentMessage and the two
 * back-reference collections.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class KEC_OperatingSymbolsAllOrNoneMessage : EvidenceMessage
{
    public KEC_OperatingSymbolsAllOrNoneMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_OperatingSymbolsAllOrNone, true)
    {
        // Only a non-null position produces a pin, converted to a tuple whose control-data kind is
        // null.
        if (pinPosition != null)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
        
        DevelopmentMessage = "Die Steuersymbole Attributreihe, Wiederholreihe und Suchreihe müssen entweder alle oder keines davon vorhanden sein";
        
        Context = new(context);
        
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public KEC_OperatingSymbolsAllOrNoneMessage(object context, IEnumerable<string> selectionQueryList,
        Position<uint> pinPosition)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_OperatingSymbolsAllOrNone, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        
        DevelopmentMessage = "Die Steuersymbole Attributreihe, Wiederholreihe und Suchreihe müssen entweder alle oder keines davon vorhanden sein";
        
        Context = new(context);
        
        // Each query is appended in the order the sequence yields it.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public KEC_OperatingSymbolsAllOrNoneMessage(object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.KEC, KECheckMessageKind.KEC_OperatingSymbolsAllOrNone, true)
    {
        DevelopmentMessage = "Die Steuersymbole Attributreihe, Wiederholreihe und Suchreihe müssen entweder alle oder keines davon vorhanden sein";
                
        Context = new(context);
        
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        // When pinPositions is null the pin list is cleared, so a caller can pass null to get a
        // message that holds only state selections.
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
