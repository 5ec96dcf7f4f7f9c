/*
 * Creates the CAC evidence message of kind CAC_InvalidColorInFunctionColumn, which reports a
 * colour that is not allowed in a function column. Each constructor passes the same kind to the
 * base, sets one fixed development text, wraps the context in a weak reference and fills the
 * selection-query and pin back-reference lists. Because the text appears three times, a wording
 * change must be repeated in every constructor.
 */
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
namespace Phx.Components.Technic.Messages;

public sealed class CAC_InvalidColorInFunctionColumnMessage : EvidenceMessage
{
    public CAC_InvalidColorInFunctionColumnMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidColorInFunctionColumn, true)
    {
        // The check is needed because pinPosition is a nullable struct, and reading Value on null
        // would throw. When it is null, no pin is added.
        if (pinPosition != null)
        {
            // The X coordinate widens from uint to uint?, and the third tuple element stays null.
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
    
        this.DevelopmentMessage = $"Unzulässige Farbe in Funktionsspalte";                
        // A weak reference lets the context be collected while the message still exists.
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CAC_InvalidColorInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidColorInFunctionColumn, true)
    {
        // This overload adds one pin unconditionally, for example (3, 7, null) for X=3, Y=7.
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
    
        this.DevelopmentMessage = $"Unzulässige Farbe in Funktionsspalte";                
        this.Context = new WeakReference<object>(context);
        // Queries are handed one at a time to SelectionQueries.Add in the order they are
        // enumerated. An empty list adds none.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CAC_InvalidColorInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? V)>? pinPositions) :
                    base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidColorInFunctionColumn, true)
    {
        this.DevelopmentMessage = $"Unzulässige Farbe in Funktionsspalte";                
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // When pinPositions is null, the pin list is cleared instead of being left alone.
        // Otherwise each tuple is copied in as given, including its control-data kind.
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }

}
