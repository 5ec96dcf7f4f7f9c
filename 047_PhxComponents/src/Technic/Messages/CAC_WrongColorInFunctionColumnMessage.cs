/*
 * Produces the CAC evidence message of kind CAC_WrongColorInFunctionColumn, reporting a colour
 * that is not allowed in a function column such as a shape or reference column. Its three
 * constructors share the kind, the base flag and the fixed text. Each keeps the context through a
 * weak reference and records the affected locations as state-selection queries and pin tuples of
 * column, row and optional control-data kind.
 */
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
namespace Phx.Components.Technic.Messages;

public sealed class CAC_WrongColorInFunctionColumnMessage : EvidenceMessage
{
    public CAC_WrongColorInFunctionColumnMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WrongColorInFunctionColumn, true)
    {
        // The nullable position is checked before Value is read, and a null input adds no pin.
        if (pinPosition != null)
        {
            // For X=12, Y=3, the stored pin is (12, 3, null), with the third element left empty.
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
    
        this.DevelopmentMessage = $"Unzulässige Farbe in Funktionsspalte (Formspalte, Bezugsspalte,...)";
                    
        // A weak reference lets the context be collected even while this message exists.
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CAC_WrongColorInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WrongColorInFunctionColumn, true)
    {
        // Because the position is non-nullable, this overload always adds exactly one pin.
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
    
        this.DevelopmentMessage = $"Unzulässige Farbe in Funktionsspalte (Formspalte, Bezugsspalte,...)";
                    
        this.Context = new WeakReference<object>(context);
        // Queries are added one by one, so an empty list yields no selection queries.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CAC_WrongColorInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? V)>? pinPositions) :
                    base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WrongColorInFunctionColumn, true)
    {
        this.DevelopmentMessage = $"Unzulässige Farbe in Funktionsspalte (Formspalte, Bezugsspalte,...)";

        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // A null pinPositions clears the pin list. Otherwise every tuple is appended as supplied,
        // without removing duplicates.
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }

}
